/*
 * Tracks synchronization with a date and two statuses, one for getting and one for sending.
 * GetUnifiedStatus returns one status, and GetFormattedDate returns a string.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Velvivio.Model.Synchronization
{
    public interface ISynchronizationState
    {
        DateTime LastSynchronizationDate { get; set; }
        SynchronizationStatusEnum GettingStatus { get; set; }
        SynchronizationStatusEnum SendingStatus { get; set; }

        SynchronizationStatusEnum GetUnifiedStatus();
        string GetFormattedDate();
    }

    /// <summary>
    /// Error is first, so a default-initialized status reads as Error, not Success.
    /// </summary>
    public enum SynchronizationStatusEnum
    {
        Error,
        Incomplete,
        Success
    }
}

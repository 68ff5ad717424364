/*
 * Pairs a scheduled task id with a flag that marks it as new.
 */
using System;

namespace Velvivio.Model.ScheduledTask
{
    public interface IScheduledTaskNewed
    {
        Guid Id { get; }
        bool IsNew { get; }
    }
}

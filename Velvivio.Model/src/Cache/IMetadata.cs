/*
 * Cache entry identity with a settable last-updated timestamp.
 */
using System;

namespace Velvivio.Model.Cache
{
    public interface IMetadata
    {
        string Id { get; }
        DateTimeOffset LastUpdated { get; set; }
    }
}

/*
 * In-memory metadata entry that pairs a fixed id with a last-updated time callers may change
 * later.
 */
using System;

namespace Velvivio.Model.Cache
{
    public class MetadataModel : IMetadata
    {
        public MetadataModel(string id, DateTimeOffset lastUpdated)
        {
            Id = id;
            LastUpdated = lastUpdated;
        }

        public string Id { get; }

        public DateTimeOffset LastUpdated { get; set; }
    }
}

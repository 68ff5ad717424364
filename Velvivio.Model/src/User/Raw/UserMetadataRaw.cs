/*
 * SQLite metadata row holding a last-updated timestamp for users. Its constructor gives every
 * instance one fixed default primary key.
 */
using Velvivio.Model.Cache;
using SQLite;
using System;

namespace Velvivio.Model.User.Raw
{
    public class UserMetadataRaw : SQLiteObject, IMetadata
    {
        public UserMetadataRaw() => Id = "METADATA";


        [PrimaryKey]
        public string Id { get; set; }
        public DateTimeOffset LastUpdated { get; set; }
    }
}

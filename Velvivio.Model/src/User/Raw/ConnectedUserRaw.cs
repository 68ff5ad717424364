/*
 * SQLite row storing a user id under one fixed default primary key, so by default only UserId
 * varies between instances.
 */
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.User.Raw
{
    public class ConnectedUserRaw : SQLiteObject
    {
        public ConnectedUserRaw() => Id = "CONNECTED_USER";


        [PrimaryKey]
        public string Id { get; set; }
        public string UserId { get; set; }
    }
}

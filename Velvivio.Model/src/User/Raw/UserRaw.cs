/*
 * SQLite row for a stored user, keyed and indexed on the string id. Its columns mirror UserJson
 * except AuthorizedActions, which holds the whole action list as one JSON array string filled in
 * by UserJson.ToRaw.
 */
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.User.Raw
{
    public class UserRaw : SQLiteObject
    {
        [PrimaryKey]
        [Indexed]
        public string Id { get; set; }
        public string Username { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Email { get; set; }
        public string Role { get; set; }
        public string PhoneNumber { get; set; }
        public string Color { get; set; }
        public bool IsAssignableToInterventions { get; set; }
        public bool IsAssignableToEvents { get; set; }
        public string AuthorizedActions { get; set; }
        public bool IsActivated { get; set; }
        public string DefaultLaborPriceId { get; set; }
    }
}

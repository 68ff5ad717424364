/*
 * Newtonsoft model of one user as read from JSON, with snake_case keys mapped onto string, list
 * and bool properties. ToRaw copies every field into a UserRaw row for SQLite storage. All values
 * pass through unchanged except the authorized-actions list, which is serialized back to a JSON
 * array string because the row keeps it in a single text column.
 */
using System.Collections.Generic;
using Velvivio.Model.User.Raw;
using Newtonsoft.Json;

namespace Velvivio.Model.User.Json
{
    public class UserJson
    {
        [JsonProperty("user_id")]
        public string Id { get; set; }
        [JsonProperty("username")]
        public string Username { get; set; }
        [JsonProperty("firstname")]
        public string Firstname { get; set; }
        [JsonProperty("lastname")]
        public string Lastname { get; set; }
        [JsonProperty("email")]
        public string Email { get; set; }
        [JsonProperty("role_type")]
        public string Role { get; set; }
        [JsonProperty("phone_number")]
        public string PhoneNumber { get; set; }
        [JsonProperty("color")]
        public string Color { get; set; }
        [JsonProperty("authorized_actions")]
        public IList<string> AuthorizedActions { get; set; }
        [JsonProperty("is_assignable_to_interventions")]
        public bool IsAssignableToInterventions { get; set; }
        [JsonProperty("is_assignable_to_events")]
        public bool IsAssignableToEvents { get; set; }
        [JsonProperty("is_activated")]
        public bool IsActivated { get; set; }
        [JsonProperty("default_labor_price_id")]
        public string DefaultLaborPriceId { get; set; }


        /// <summary>
        /// A null AuthorizedActions list becomes the text "null", not "[]"; an empty list becomes
        /// "[]". Ids are copied as strings and not validated.
        /// </summary>
        public UserRaw ToRaw() => new UserRaw()
        {
            Id = Id,
            Username = Username,
            Firstname = Firstname,
            Lastname = Lastname,
            Email = Email,
            Role = Role,
            PhoneNumber = PhoneNumber,
            Color = Color,
            IsAssignableToInterventions = IsAssignableToInterventions,
            IsAssignableToEvents = IsAssignableToEvents,
            AuthorizedActions = JsonConvert.SerializeObject(AuthorizedActions),
            IsActivated = IsActivated,
            DefaultLaborPriceId = DefaultLaborPriceId,
        };
    }
}

/*
 * Login credentials that serialize to JSON, omitting null fields, and compare by username and
 * password. ToJson returns an empty string unless IsValid holds and the produced JSON contains a
 * login field and a password.
 */
using System;
using Velvivio.Toolkit.Extensions;
using Newtonsoft.Json;

namespace Velvivio.Model.Authentication
{
    public class UserIdentity : IUserIdentity
    {
        [JsonProperty("email", NullValueHandling = NullValueHandling.Ignore)]
        public string Email { get; set; }

        [JsonProperty("username", NullValueHandling = NullValueHandling.Ignore)]
        public string Username { get; set; }

        [JsonProperty("password", NullValueHandling = NullValueHandling.Ignore)]
        public string Password { get; set; }

        /// <summary>
        /// Null gives false and the same reference gives true; otherwise only Username and Password
        /// are compared, so identities differing only in Email count as equal.
        /// </summary>
        public bool Equals(IUserIdentity userIdentity)
        {
            if (userIdentity is null)
                return false;

            return ReferenceEquals(this, userIdentity) || IsEqual(userIdentity);
        }

        #region Method(s)

        /// <summary>
        /// Needs an email or a username, plus a non-empty password.
        /// </summary>
        [JsonIgnore] public bool IsValid => (!Email.IsNullOrEmpty() || !Username.IsNullOrEmpty()) && !Password.IsNullOrEmpty();

        public string ToJson()
        {
            if (!IsValid)
                return string.Empty;

            string json = JsonConvert.SerializeObject(this);

            // Null fields are left out of the JSON, so this confirms a login field is present;
            // e.g. Email set, Username null and Password set yields "email" and "password" and
            // passes both checks.
            if (!json.TryContains("\"username\"", StringComparison.OrdinalIgnoreCase) && 
                !json.TryContains("\"email\"", StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }

            if (!json.TryContains("\"password\"", StringComparison.OrdinalIgnoreCase))
                return string.Empty;

            return json;
        }

        #endregion

        #region Private Method(s)

        /// <summary>
        /// Ordinal string comparison, where two null usernames or passwords count as equal.
        /// </summary>
        private bool IsEqual(IUserIdentity userIdentity)
        {
            if (Username != userIdentity.Username)
                return false;

            if (Password != userIdentity.Password)
                return false;

            return true;
        }

        #endregion
    }
}

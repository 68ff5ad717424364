/*
 * Immutable user summary created either from a raw JSON record or from a full IUser. Both public
 * constructors funnel into one private constructor. ToRaw turns the Guid back into a string, and
 * Fullname joins last and first names the same way as UserModel.
 */
using Velvivio.Model.User;
using Velvivio.Model.UserSummary.Raw;
using System;

namespace Velvivio.Model.UserSummary
{
    public class UserSummary : IUserSummary
    {
        /// <summary>
        /// Guid.Parse throws on a null or malformed user_id, so a bad raw record fails here instead
        /// of yielding an empty id.
        /// </summary>
        public UserSummary(UserSummaryRaw user) : this(Guid.Parse(user.UserId), user.Firstname, user.Lastname) { }


        public UserSummary(IUser user) : this(user.Id, user.Firstname, user.Lastname) { }


        private UserSummary(Guid id, string firstname, string lastname)
        {
            UserId = id;
            Firstname = firstname;
            Lastname = lastname;
        }


        public Guid UserId { get; }
        public string Firstname { get; }
        public string Lastname { get; }

        public string Fullname => (Lastname + " " + Firstname).Trim();


        public UserSummaryRaw ToRaw() => new UserSummaryRaw()
        {
            UserId = UserId.ToString(),
            Firstname = Firstname,
            Lastname = Lastname,
        };
    }
}

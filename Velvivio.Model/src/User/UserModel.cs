/*
 * Immutable user built from already-typed values: a Guid id, a role enum, a Xamarin.Forms colour,
 * an enum list of authorized actions and an optional default labor-price id. Besides the stored
 * values it derives a display name, a trigram and an administrator flag. It also resolves the
 * user's default labor price against a list supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Model.User.RoleType;
using Velvivio.Model.LaborPrice;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.Model.User
{
    public class UserModel : IUser
    {
        public UserModel(Guid id, string username, string lastname, string firstname, UserRoleTypeEnum role, Xamarin.Forms.Color color, bool isAssignableToInterventions, bool isAssignableToEvents, IList<UserAuthorizedActionEnum> authorizedActions, bool isActivated, Guid? defaultLaborPriceId)
        {
            Id = id;
            Username = username;
            Lastname = lastname;
            Firstname = firstname;
            Role = role;
            Color = color;
            IsAssignableToInterventions = isAssignableToInterventions;
            IsAssignableToEvents = isAssignableToEvents;
            AuthorizedActions = authorizedActions;
            IsActivated = isActivated;
            DefaultLaborPriceId = defaultLaborPriceId;
        }


        public Guid Id { get; }
        public string Username { get; }
        public UserRoleTypeEnum Role { get; }

        public string Firstname { get; }
        public string Lastname { get; }
        public Xamarin.Forms.Color Color { get; }

        /// <summary>
        /// Last name comes first. Trim removes the joining space when either name is empty or null,
        /// so an empty Firstname yields the last name alone.
        /// </summary>
        public string Fullname => (Lastname + " " + Firstname).Trim();
        public string Trigram => (Firstname.SubString(2) + Lastname.SubString(1)).ToUpper();

        public bool IsAssignableToInterventions { get; }
        public bool IsAssignableToEvents { get; }
        public IList<UserAuthorizedActionEnum> AuthorizedActions { get; }
        public bool IsAdministrator => Role == UserRoleTypeEnum.Administrator;
        public bool IsActivated { get; }


        public Guid? DefaultLaborPriceId { get; }
        /// <summary>
        /// Returns defaultLaborPrice when DefaultLaborPriceId is null or when no entry in
        /// laborPrices has a LaborPriceId equal to it. Otherwise it returns the first match in
        /// enumeration order, so duplicate ids resolve to the earliest. laborPrices is enumerated
        /// only when an id is set, so a null list throws only in that case.
        /// </summary>
        public ILaborPrice GetDefaultLaborPrice(IEnumerable<ILaborPrice> laborPrices, ILaborPrice defaultLaborPrice)
        {
            if (DefaultLaborPriceId == null)
            {
                return defaultLaborPrice;
            }

            var laborPrice = laborPrices.FirstOrDefault(lp => lp.LaborPriceId == DefaultLaborPriceId);

            if (laborPrice == null)
            {
                return defaultLaborPrice;
            }

            return laborPrice;
        }
    }
}

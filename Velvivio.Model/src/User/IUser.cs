/*
 * Read-only contract for an application user: names, display color, role, assignability flags,
 * authorized actions, admin and activation flags, and an optional default labor price id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.LaborPrice;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Model.User.RoleType;
using Xamarin.Forms;

namespace Velvivio.Model.User
{
    public interface IUser
    {
        Guid Id { get; }
        string Username { get; }
        string Firstname { get; }
        string Lastname { get; }
        Color Color { get; }
        string Fullname { get; }
        string Trigram { get; }
        UserRoleTypeEnum Role { get; }
        bool IsAssignableToInterventions { get; }
        bool IsAssignableToEvents { get; }
        IList<UserAuthorizedActionEnum> AuthorizedActions { get; }
        bool IsAdministrator { get; }
        bool IsActivated { get; }
        Guid? DefaultLaborPriceId { get; }

        /// <summary>
        /// The candidate labor prices and a fallback price come in as arguments; the user itself
        /// stores only the nullable DefaultLaborPriceId.
        /// </summary>
        ILaborPrice GetDefaultLaborPrice(IEnumerable<ILaborPrice> laborPrices, ILaborPrice defaultLaborPrice);
    }
}

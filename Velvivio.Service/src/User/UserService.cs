/*
 * Reads users from a user cache that converts raw records with BuildUser, and tracks which user is
 * connected. The connected user is found in two cache steps: first its id through BuildUserId,
 * then the user record. SetConnectedUser instead asks the server, at the URI taken from the
 * settings, for the id and hands the cached user to the user cache service. A failure either comes
 * back as a Left with a localized message or, in SetConnectedUser, ends the call quietly.
 */
using Autofac;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Model.User.Raw;
using Velvivio.Model.User.RoleType;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Ioc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;

namespace Velvivio.Service.User
{
    public class UserService : IUserService
    {
        private readonly Velvivio.DataSource.Cache.User.IUserCache _userCache;
        private readonly DataSource.User.IUserRequest _userRequest;
        private readonly Velvivio.Service.Settings.ISettingsService _settingsService;
        private readonly Velvivio.Service.Cache.User.IUserCacheService _userCacheService;

        public UserService(
            Velvivio.DataSource.Cache.User.IUserCache userCache,
            DataSource.User.IUserRequest userRequest,
            Velvivio.Service.Settings.ISettingsService settingsService,
            Velvivio.Service.Cache.User.IUserCacheService userCacheService)
        {
            _userCache = userCache;
            _userRequest = userRequest;
            _settingsService = settingsService;
            _userCacheService = userCacheService;
        }

        public async Task<IEither<string, IUser>> GetConnectedUser()
        {
            var id = await _userCache.GetConnectedUserId(BuildUserId).ConfigureAwait(false);
            // An empty GUID from the cache counts as no connected user.
            if (id == Guid.Empty)
            {
                return Either.Left<string, IUser>(AppResources.UnableGetConnectedUser);
            }

            var user = await _userCache.Get(id, BuildUser).ConfigureAwait(false);
            if (user == null)
            {
                return Either.Left<string, IUser>(AppResources.UnableGetConnectedUser);
            }

            return Either.Right<string, IUser>(user);
        }

        public async Task SetConnectedUser()
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);

            var id = await _userRequest.GetConnectedUserId(serverUri).ConfigureAwait(false);
            // If the server gives no id, or the cache holds no user for it, nothing is stored and
            // the call ends without an error.
            if (id.IsLeft)
            {
                return;
            }

            var user = await _userCache.Get(id.R, BuildUser).ConfigureAwait(false);
            if (user != null)
            {
                await _userCacheService.SetConnectedUser(user);
            }
        }

        public async Task<IList<IUser>> GetUsers()
        {
            return await _userCache.Select(BuildUser).ConfigureAwait(false);
        }

        public async Task<IUser> Get(Guid id)
        {
            return await _userCache.Get(id, BuildUser).ConfigureAwait(false);
        }

        public async Task<IUser> GetOrDefault(Guid id)
        {
            // The cache gives null for an id it does not hold.
            return await _userCache.Get(id, BuildUser).ConfigureAwait(false);
        }

        public async Task<IList<IUser>> GetTechnicians()
        {
            var users = await GetUsers().ConfigureAwait(false);

            // Technicians are users that are both activated and assignable to interventions; other
            // users are dropped and the order is kept.
            return users.Where(u => u.IsActivated && u.IsAssignableToInterventions).ToList();
        }

        public Task<IEither<string, IUser>> GetCurrent()
        {
            return GetConnectedUser();
        }

        private IUser BuildUser(UserRaw user)
        {
            // Guid.Parse throws for a malformed id, and Color.FromHex turns the stored hex string
            // into a color.
            var id = Guid.Parse(user.Id);
            var role = UserRoleTypeHelper.ToEnum(user.Role);
            var color = Color.FromHex(user.Color);
            var authorizedActions = new List<UserAuthorizedActionEnum>();
            // AuthorizedActions arrives as a JSON array of strings. Empty entries and names that
            // map to Unknown are skipped, so an array with one known name, one empty string and
            // one unrecognized name yields a list holding a single action.
            var authorizedActionsFromJson = JsonConvert.DeserializeObject<List<string>>(user.AuthorizedActions);
            foreach (var authorizedAction in authorizedActionsFromJson)
            {
                if (authorizedAction.IsNullOrEmpty())
                {
                    continue;
                }

                var rightEnum = UserAuthorizedActionHelper.ToEnum(authorizedAction);
                if (rightEnum != UserAuthorizedActionEnum.Unknown)
                {
                    authorizedActions.Add(rightEnum);
                }
            }

            // A default labor price id that does not parse as a GUID, null included, becomes null
            // instead of throwing.
            Guid? defaultLaborPriceId = Guid.TryParse(user.DefaultLaborPriceId, out var defaultLaborPriceGuid) ? defaultLaborPriceGuid : default(Guid?);

            // Username, last name and first name are trimmed through TryTrim before the model is
            // built.
            return new UserModel(id, user.Username.TryTrim(), user.Lastname.TryTrim(), user.Firstname.TryTrim(), role, color, user.IsAssignableToInterventions, user.IsAssignableToEvents, authorizedActions, user.IsActivated, defaultLaborPriceId);
        }

        private static Guid BuildUserId(ConnectedUserRaw connectedUser)
        {
            return Guid.Parse(connectedUser.UserId);
        }
    }
}

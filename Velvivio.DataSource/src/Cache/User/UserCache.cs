/*
 * Stores raw user rows and the connected user's row in the SQLite cache, and maps them to domain
 * users through builders supplied by the caller. Users are keyed by their Guid as a string, while
 * the connected user sits under one fixed key taken from a constant's name, so GetConnectedUserId
 * reads a single row rather than searching the user table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.User;
using Velvivio.Model.User.Raw;

namespace Velvivio.DataSource.Cache.User
{
    public class UserCache : IUserCache, IManageCache<UserMetadataRaw>, IRemoveCache, IMetadataCache<UserMetadataRaw>
    {
        private readonly ISQLiteCache _sqliteCache;

        public UserCache(ISQLiteCache sqliteCache) => (_sqliteCache) = (sqliteCache);

        public async Task Insert(IEnumerable<UserRaw> users)
        {
            await _sqliteCache.InsertOrReplaceAllAsync(users).ConfigureAwait(false);
        }

        public async Task InsertConnectedUser(ConnectedUserRaw currentUser)
        {
            await _sqliteCache.InsertOrReplaceAsync(currentUser).ConfigureAwait(false);
        }

        public async Task<IList<IUser>> Select(Func<UserRaw, IUser> builder)
        {
            var users = await _sqliteCache.GetAllAsync<UserRaw>().ConfigureAwait(false);

            // The mapping runs on a thread-pool thread, so caller-supplied builders over a large
            // table do not block the calling context.
            return await Task.Run(() => users.Select(builder).ToList()).ConfigureAwait(false);
        }

        public async Task<Guid> GetConnectedUserId(Func<ConnectedUserRaw, Guid> builder)
        {
            var user = await _sqliteCache.FindAsync<ConnectedUserRaw>(nameof(Constant.Database.CONNECTED_USER)).ConfigureAwait(false);

            // With no connected user stored, the result is Guid.Empty, the default.
            return user is null ? default : builder(user);
        }

        public async Task<IUser> Get(Guid id, Func<UserRaw, IUser> builder)
        {
            var user = await _sqliteCache.FindAsync<UserRaw>(id.ToString()).ConfigureAwait(false);

            return user is null ? null : builder(user);
        }

        public async Task InsertMetadata(UserMetadataRaw metadata)
        {
            await _sqliteCache.InsertOrReplaceAsync(metadata).ConfigureAwait(false);
        }

        public async Task Remove(Guid id)
        {
            await _sqliteCache.DeleteAsync<UserRaw>(id.ToString()).ConfigureAwait(false);
        }

        public async Task RemoveAll()
        {
            // Only user rows and metadata are cleared; the connected-user row is left in place.
            await Task.WhenAll(_sqliteCache.DeleteAllAsync<UserMetadataRaw>(), _sqliteCache.DeleteAllAsync<UserRaw>()).ConfigureAwait(false);
        }
    }
}

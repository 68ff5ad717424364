/*
 * Declares a user cache that holds both the list of users and the connected user record, each read
 * back through its own builder.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.User;
using Velvivio.Model.User.Raw;

namespace Velvivio.DataSource.Cache.User
{
    public interface IUserCache : IManageCache<UserMetadataRaw>, IRemoveCache, IMetadataCache<UserMetadataRaw>
    { 
        Task Insert(IEnumerable<UserRaw> users);

        Task InsertConnectedUser(ConnectedUserRaw currentUser);

        Task<IList<IUser>> Select(Func<UserRaw, IUser> builder);

        Task<IUser> Get(Guid id, Func<UserRaw, IUser> builder);

        /// <summary>
        /// The builder turns the stored connected-user record into the returned Guid.
        /// </summary>
        Task<Guid> GetConnectedUserId(Func<ConnectedUserRaw, Guid> builder);
      
        Task Remove(Guid id);
    }
}

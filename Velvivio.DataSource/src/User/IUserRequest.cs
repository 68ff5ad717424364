using System;
using System.Threading.Tasks;
using Velvivio.Model.User.Json;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.User
{
    /// <summary>
    /// User request
    /// </summary>
    public interface IUserRequest
    {
        /// <summary>
        /// Get connected user information
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <returns>The user id</returns>
        Task<IRight<Guid>> GetConnectedUserId(Uri serverUri);
        
        /// <summary>
        /// Get users
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="fromDate">From what date</param>
        /// <returns>Users</returns>
        Task<IRight<UsersJson>> Get(Uri serverUri, DateTime fromDate);
    }
}

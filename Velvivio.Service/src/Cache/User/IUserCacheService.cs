/*
 * Extends the dated Update of ICacheService with a setter for the connected IUser.
 */
using System.Threading.Tasks;
using Velvivio.Model.User;

namespace Velvivio.Service.Cache.User
{
	public interface IUserCacheService : ICacheService
	{
		Task SetConnectedUser(IUser user);
	}
}

/*
 * Asynchronous set, get and clear calls for two cached items: the user identity and the
 * authentication token.
 */
using System.Threading.Tasks;
using Velvivio.Model.Authentication;

namespace Velvivio.Service.Cache.Authentication
{
	public interface IAuthenticationCacheService
	{
		Task SetUserIdentity(IUserIdentity userIdentity);
		Task ClearUserIdentity();
		Task<IUserIdentity> GetUserIdentity();

		Task SetToken(IAuthenticationToken token);
		Task<IAuthenticationToken> GetToken();
		Task ClearToken();
	}
}

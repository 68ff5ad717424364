/*
 * Login, registration, access checks and token retrieval. Both token getters default
 * useCachedToken to true when the argument is omitted.
 */
using System.Threading.Tasks;
using Velvivio.Model.Authentication;

namespace Velvivio.Service.Authentication
{
	public interface IAuthenticationService
	{
		Task<IAuthenticationResult> Login(IUserIdentity userIdentity);
		Task<IRegisterResult> Register(IUserRegister userRegister);
		Task<bool> CheckAccess(string token);
		Task<bool> RenewToken();
		Task<IAuthenticationToken> GetToken(bool useCachedToken = true);
		Task<string> GetTokenAsString(bool useCachedToken = true);
	}
}

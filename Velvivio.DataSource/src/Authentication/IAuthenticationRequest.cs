/*
 * Contract for logging in, registering, and checking whether a bearer token still grants access,
 * each against a given server address.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.Authentication;

namespace Velvivio.DataSource.Authentication
{
    public interface IAuthenticationRequest
    {
        Task<IAuthenticationResult> Login(Uri serverUri, IUserIdentity userIdentity);
        Task<IRegisterResult> Register(Uri serverUri, IUserRegister userRegister);
        Task<bool> CheckAccess(Uri serverUri, string token);
    }
}

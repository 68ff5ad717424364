/*
 * Checks one, two or three Xamarin.Essentials permissions passed as type arguments; the new()
 * constraint lets implementations instantiate each permission.
 */
using System.Threading.Tasks;
using static Xamarin.Essentials.Permissions;

namespace Velvivio.Service.Permissions
{
  public interface IPermissionService
  {
    Task<bool> CheckPermission<P>() where P : BasePermission, new();

    Task<bool> CheckPermissions<P1,P2>() where P1 : BasePermission, new() where P2 : BasePermission, new();
    
    Task<bool> CheckPermissions<P1,P2,P3>() where P1 : BasePermission, new() where P2 : BasePermission, new() where P3 : BasePermission, new();
  }
}

/*
 * Checks runtime permissions through Xamarin.Essentials and shows a request prompt only when the
 * current status is not already Granted. The single-permission check is the building block, and
 * the overloads for two and three permission types call it in order, stopping at the first refusal
 * so that later permissions are never requested. On Android 13 or higher, StorageRead and
 * StorageWrite checks return true without any check or prompt.
 */
using System;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;

namespace Velvivio.Service.Permissions
{
    public class PermissionService : IPermissionService
    {
        public async Task<bool> CheckPermission<P>() where P : BasePermission, new()
        {
            // Android 13 and higher does not require storage permissions for reading media
            if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major >= 13)
            {
                // The generic argument is compared by exact type, so a subclass of StorageRead or
                // StorageWrite takes the normal check path.
                Type type = typeof(P); 
                if (type == typeof(StorageRead) || type == typeof(StorageWrite))
                {
                    return true;
                }
            }

            // Reading the status first avoids a prompt when the permission is already held.
            if (await CheckStatusAsync<P>() == PermissionStatus.Granted)
            {
                return true;
            }
            
            // Any status other than Granted, such as Denied or Unknown, gives false.
            return await RequestAsync<P>() == PermissionStatus.Granted;
        }

        public async Task<bool> CheckPermissions<P1, P2>()
            where P1 : BasePermission, new()
            where P2 : BasePermission, new()
        {
            bool result = await CheckPermission<P1>();

            // P2 is requested only when P1 came back granted.
            if (result)
            {
                result = await CheckPermission<P2>();
            }

            return result;
        }

        public async Task<bool> CheckPermissions<P1, P2, P3>()
            where P1 : BasePermission, new()
            where P2 : BasePermission, new()
            where P3 : BasePermission, new()
        {
            bool result = await CheckPermission<P1>();

            if (result)
            {
                result = await CheckPermission<P2>();
            }

            if (result)
            {
                result = await CheckPermission<P3>();
            }

            return result;
        }
    }
}

// Stand-in for Xamarin.Essentials Permissions: the host has no permission prompts, so every permission is granted.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message)
        {
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message)
        {
        }
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            /// <summary>
            /// Granted at once, without asking. In Xamarin.Essentials, each permission checks the
            /// operating system, and RequestAsync may prompt the user.
            /// </summary>
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
        }

        public class Camera : BasePermission { }

        public class LocationWhenInUse : BasePermission { }

        public class Photos : BasePermission { }

        public class StorageRead : BasePermission { }

        public class StorageWrite : BasePermission { }
    }
}

// Stand-in for 001's ApplicationStoreManagerDroid (Play Store page of the app): opening the store's page is printed.
using System;
using Velvivio.Service.Application;

namespace Velvivio.Host.Services
{
    public class ApplicationStoreManagerHost : IApplicationStoreManager
    {
        /// <summary>The Android head's application id.</summary>
        private const string PackageName = "com.velvivio.droid";

        public bool Open()
        {
            Console.WriteLine($"[store] https://play.google.com/store/apps/details?id={PackageName}");
            return true;
        }
    }
}

using Android.App;
using Android.Content;
using Android.Net;
using Velvivio.Service.Application;
using System;

namespace Velvivio.Droid.Services
{
    /// <summary>
    /// Represents the implementation of <see cref="IApplicationStoreManager"/> for Android platform
    /// </summary>
    public class ApplicationStoreManagerDroid : IApplicationStoreManager
    {
        /// <inheritdoc />
        public bool Open()
        {
            var packageName = global::Android.App.Application.Context.PackageName;

            // Without a package name neither store link can be built, so the method reports
            // failure up front.
            if (string.IsNullOrWhiteSpace(packageName))
                return false;

            try
            {
                // Try to open the Google Play Store app
                var intent = new Intent(Intent.ActionView,
                    global::Android.Net.Uri.Parse("market://details?id=" + packageName));

                // Pinning the package targets the Play Store app only; if it is absent,
                // ActivityNotFoundException drops to the web fallback.
                intent.SetPackage("com.android.vending");
                // NewTask is required because the activity is started from the application
                // context, not an activity.
                intent.SetFlags(ActivityFlags.NewTask);

                Android.App.Application.Context.StartActivity(intent);
                return true;
            }
            catch (ActivityNotFoundException)
            {
                try
                {
                    // If not possible to open the play store app, try to open the website storing the app
                    var intent = new Intent(Intent.ActionView,
                        global::Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + packageName));

                    // The web fallback sets no NewTask flag, so starting it from the application
                    // context can throw and then returns false.
                    Android.App.Application.Context.StartActivity(intent);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

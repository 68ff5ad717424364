/*
 * Picks the folder for app files on Android: the app's external files directory when external
 * storage is emulated, otherwise the .NET Personal folder.
 */
using Android.OS;
using Velvivio.Toolkit.Environment;
using Xamarin.Essentials;

namespace Velvivio.Droid.Services
{
    /// <summary>
    /// The implementation <see cref="IEnvironment"/> for the Android platform
    /// </summary>
    public class EnvironmentDroid : IEnvironment
    {
        /// <inheritdoc />
        public string PersonalFolder => GetPersonalFolder();

        /// <inheritdoc />
        public string DocumentsFolder => GetDocumentsFolder();

        public static string GetPersonalFolder()
        {
            if (!Environment.IsExternalStorageEmulated)
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

            // Needs a current activity; GetExternalFilesDir(null) gives the app-specific external
            // root rather than a typed subfolder.
            var context = Platform.CurrentActivity;
            return context.GetExternalFilesDir(null).Path;
        }

        /// <summary>
        /// Follows the same rule as GetPersonalFolder, so both properties yield the same path.
        /// </summary>
        public static string GetDocumentsFolder()
        {
            if (!Environment.IsExternalStorageEmulated)
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

            var context = Platform.CurrentActivity;
            return context.GetExternalFilesDir(null).Path;
        }
    }
}

using Xamarin.Forms;

namespace Velvivio.Resource
{
    public static class ApiKeys
    {
        /// <summary>
        /// Android AppCenter API ID
        /// </summary>
        const string ANDROID_APPCENTER_ID = "YOUR_ID";

        /// <summary>
        /// iOS AppCenter API ID
        /// </summary>
        const string IOS_APPCENTER_ID = "YOUR_ID";

        /// <summary>
        /// AppCenter API ID
        /// </summary>
        public static string AppcenterId
        {
            get
            {
                // Device.RuntimePlatform is compared by exact string, so only "Android" and "iOS"
                // select a key.
                switch (Device.RuntimePlatform)
                {
                    case "Android": return ANDROID_APPCENTER_ID;
                    case "iOS": return IOS_APPCENTER_ID;
                    // Any other platform gets an empty id rather than an exception, so callers
                    // must handle an empty value.
                    default: return string.Empty;
                }
            }
        }

        /// <summary>
        /// Rollbar API ID
        /// </summary>
        public const string ROLLBAR_TOKEN = "YOUR ID";
    }
}

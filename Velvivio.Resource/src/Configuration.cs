using System;
using System.Globalization;
using Xamarin.Forms;

namespace Velvivio.Resource
{
    public static class Configuration
    {
        /// <summary>
        /// Environment variable holding the back-office server address; every server type uses it
        /// </summary>
        public const string SERVER_URL_SETTING = "VELVIVIO_SERVER_URL";

        /// <summary>
        /// Back-office server address, ending with '/' since request paths are relative
        /// </summary>
        public static Uri Url { get; } = new Uri((System.Environment.GetEnvironmentVariable(SERVER_URL_SETTING) ?? "http://localhost:5080").TrimEnd('/') + "/");

        public static Uri DebugUrl => Url;

        public static Uri PreprodUrl => Url;

        public static Uri ProdUrl => Url;

        /// <summary>
        /// How long a planning list counts as fresh before it is read again
        /// </summary>
        public static TimeSpan RefreshTimeIntervention { get; } = TimeSpan.FromMinutes(5);

        public static TimeSpan RequestTimeout { get; } = TimeSpan.FromSeconds(30);

        public static TimeSpan FileRequestTimeout { get; } = TimeSpan.FromMinutes(2);

        /// <summary>
        /// Read-only mode while the server is under maintenance
        /// </summary>
        public static bool IsReadonly { get; set; }

        public static Color FieldColorError { get; } = Color.FromHex("#F8D7DA");

        public static CultureInfo CurrentCulture => CultureInfo.CurrentCulture;
    }
}

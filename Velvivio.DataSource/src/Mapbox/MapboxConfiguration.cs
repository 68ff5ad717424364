using System;
using Velvivio.Resource;

namespace Velvivio.DataSource.Mapbox
{
    public static class MapboxConfiguration
    {
        /// <summary>
        /// Environment variable holding the Mapbox API address
        /// </summary>
        public const string MAPBOX_URL_SETTING = "VELVIVIO_MAPBOX_URL";

        /// <summary>
        /// Mapbox API address, ending with '/' since request paths are relative; the server address
        /// when the setting is empty
        /// </summary>
        public static Uri Url { get; } = new Uri((System.Environment.GetEnvironmentVariable(MAPBOX_URL_SETTING) ?? Configuration.Url.OriginalString).TrimEnd('/') + "/");
    }
}

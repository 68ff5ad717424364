/*
 * Builds a display string from Xamarin.Essentials version tracking, such as "1.2.0 Build 45". "
 * (DEBUG)" is appended only when DEBUG is defined.
 */
using System;
using System.Diagnostics;
using System.Text;
using Xamarin.Essentials;

namespace Velvivio.Toolkit.Version {
    public class VersionInfo : IVersionInfo {
        public string Version {
            get {
                var versionBuilder = new StringBuilder();

                versionBuilder.Append(VersionTracking.CurrentVersion);
                versionBuilder.Append(" Build ");
                versionBuilder.Append(VersionTracking.CurrentBuild);

                AddDebugMode(versionBuilder);

                return versionBuilder.ToString();
            }
        }

        /// <summary>
        /// Conditional drops the call entirely when DEBUG is undefined, so release builds return
        /// the text without the suffix.
        /// </summary>
        [Conditional("DEBUG")]
        static void AddDebugMode(StringBuilder versionBuilder) {
            versionBuilder.Append(" (DEBUG)");
        }
    }
}

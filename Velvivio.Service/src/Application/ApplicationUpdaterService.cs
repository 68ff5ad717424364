/*
 * Decides whether the installed app needs an update by comparing its version with the latest
 * version the production server lists for the current platform. The check runs only when the
 * configured server is the production URL, and every failed or inconclusive step, including any
 * thrown exception, yields NoUpdate.
 */
using Velvivio.DataSource.Version;
using Velvivio.Model.Version;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;
using System;
using System.Threading.Tasks;
using Velvivio.Resource;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Velvivio.Service.Application
{
    public class ApplicationUpdaterService : IApplicationUpdaterService
    {
        private readonly IVersionRequest _versionRequest;
        private readonly ISettingsService _settingsService;

        public ApplicationUpdaterService(IVersionRequest versionRequest, ISettingsService settingsService)
        {
            _versionRequest = versionRequest;
            _settingsService = settingsService;
        }

        public async Task<UpdateTypeEnum> CheckIfNewVersionAvailable()
        {
            try
            {
                // On any other configured server no update is reported and no version request is
                // sent.
                if(await _settingsService.GetServerUri() != Configuration.ProdUrl) 
                {
                    return UpdateTypeEnum.NoUpdate;
                }
                IRight<MobileVersionJson> either = await _versionRequest.GetLatest(Configuration.ProdUrl);

                if(either.IsLeft)
                {
                    return UpdateTypeEnum.NoUpdate;
                }

                // Every platform other than Android reads the iOS entry.
                string currentVersion = Device.RuntimePlatform == Device.Android
                    ? either.R.AndroidVersion.LatestVersion
                    : either.R.IosVersion.LatestVersion;

                bool parsedCurrentVersion = Version.TryParse(VersionTracking.CurrentVersion, out Version ourVersion);
                bool parsedServerVersion = Version.TryParse(currentVersion, out Version latestVersion);

                // A version string that Version.TryParse rejects, such as one with a single
                // component, stops the comparison.
                if (!parsedCurrentVersion || !parsedServerVersion)
                {
                    return UpdateTypeEnum.NoUpdate;
                }

                if (latestVersion.CompareTo(ourVersion) <= 0)
                {
                    return UpdateTypeEnum.NoUpdate;
                }

                // Only a newer server version reaches here; a change in major or minor makes it
                // Mandatory, and a build or revision change makes it Optional: 2.3.1 to 2.3.4 is
                // Optional, 2.3.4 to 2.4.0 is Mandatory.
                return ourVersion.Major != latestVersion.Major || ourVersion.Minor != latestVersion.Minor ? UpdateTypeEnum.Mandatory : UpdateTypeEnum.Optional;
            }
            catch(Exception)
            {
                return UpdateTypeEnum.NoUpdate;
            }
        }
    }
}

/*
 * Decides which cached data is outdated by checking a local metadata summary against the server.
 * The summary is read first, and when its IsAllMin flag is set the result is Outdated at once,
 * with no server call. Otherwise the server URI from settings and the summary go through the
 * outdated-data request, and the server's answer is converted against the same summary.
 */
using Velvivio.DataSource.Data;
using Velvivio.Model.Cache;
using Velvivio.Model.Data;
using Velvivio.Service.Cache.Metadata;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;
using System.Threading.Tasks;

namespace Velvivio.Service.Data
{
    public class OutdatedDataService : IOutdatedDataService
    {
        private readonly IOutdatedDataRequest _outdatedDataRequest;
        private readonly IMetadataSummaryService _metadataSummaryService;
        private readonly ISettingsService _settingsService;

        public OutdatedDataService(IOutdatedDataRequest outdatedDataRequest,
                                   IMetadataSummaryService metadataSummaryService,
                                   ISettingsService settingsService)
        {
            _outdatedDataRequest = outdatedDataRequest;
            _metadataSummaryService = metadataSummaryService;
            _settingsService = settingsService;
        }

        public async Task<IOutdatedData> Get()
        {
            IMetadataSummary metadataSummary = await _metadataSummaryService.Get();
            if (metadataSummary.IsAllMin) {
                return OutdatedData.Outdated(metadataSummary);
            }
            
            var serverUri = await _settingsService.GetServerUri();
            var response = await _outdatedDataRequest.Get(serverUri, metadataSummary);
            // A Left response, meaning any request failure, falls back to the same Outdated result
            // as the IsAllMin case, built from the local summary alone.
            if (response.IsLeft) {
                return OutdatedData.Outdated(metadataSummary);
            }
            
            return OutdatedData.ConvertFrom(metadataSummary, response.R);
        }
    }
}

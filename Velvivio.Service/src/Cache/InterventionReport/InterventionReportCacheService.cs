/*
 * Updates the local intervention report cache with reports changed since a date, fetched from a
 * server in pages. InternalUpdateCache requests a page and recurses to the following one while
 * page is below TotalPages. Each page's entries are concatenated after the earlier ones, and the
 * last page's LatestUpdatedDate is carried back. UpdateCache inserts the entries as received,
 * since they are already raw, and updates the metadata with that date only if every request
 * succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvivio.DataSource.Cache.InterventionReport;
using Velvivio.DataSource.InterventionReport;
using Velvivio.Model;
using Velvivio.Model.InterventionReport.Raw;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Cache.InterventionReport
{
	public class InterventionReportCacheService: CacheServiceBase<InterventionReportMetadataRaw>, IInterventionReportCacheService
	{
		private readonly IInterventionReportRequest _interventionReportRequest;
		private readonly IInterventionReportCache   _interventionReportCache;

		public InterventionReportCacheService(IInterventionReportRequest interventionReportRequest, IInterventionReportCache  interventionReportCache, ISettingsService settingsService) : base(interventionReportCache, settingsService)
		{
			this._interventionReportRequest = interventionReportRequest;
			this._interventionReportCache   = interventionReportCache;
		}

		protected override async System.Threading.Tasks.Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
		{
			var result = await InternalUpdateCache(serverUri, 1, fromDate);

			// Stored even when the walk stopped early on a failed page, so the earlier reports are
			// kept.
			await this._interventionReportCache.Insert(result.Item3);

			if (result.Item1)
				await UpdateMetadataCache(result.Item2);

			return result.Item1;
		}

		private async System.Threading.Tasks.Task<Tuple<bool, string, IEnumerable<InterventionReportRaw>>> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
		{
			var httpRequestResult = await this._interventionReportRequest.Get(serverUri, page, fromDate);

			if (httpRequestResult.IsLeft)
				return Tuple.Create(false, string.Empty, Enumerable.Empty<InterventionReportRaw>());

			PaginateData<InterventionReportRaw> result  = httpRequestResult.R;
			Tuple<bool, string, IEnumerable<InterventionReportRaw>> dataTmp = Tuple.Create(true, result.LatestUpdatedDate, result.Entries.AsEnumerable());

			// For example, with TotalPages 3 this returns at page 3, after which pages 2 and 1
			// each prepend their entries in turn.
			if (page >= result.TotalPages)
				return dataTmp;

			var interventionDataTmp = await InternalUpdateCache(serverUri, (page + 1), fromDate);
			return Tuple.Create((interventionDataTmp.Item1 && dataTmp.Item1), interventionDataTmp.Item2, dataTmp.Item3.Concat(interventionDataTmp.Item3));
		}
	}
}

/*
 * Brings intervention report items changed since a date from a server into the local report item
 * cache. Starting at page 1, InternalUpdateCache fetches a page and, if more remain, calls itself
 * for the next. It returns the success flag, the latest-updated date and all entries in page
 * order. UpdateCache turns the JSON items into raw rows with ToRaw and inserts them, then passes
 * the date to UpdateMetadataCache only when every page arrived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvivio.DataSource.Cache.InterventionReport;
using Velvivio.DataSource.InterventionReport;
using Velvivio.Model;
using Velvivio.Model.InterventionReport.Item.Json;
using Velvivio.Model.InterventionReport.Item.Raw;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Cache.InterventionReport
{
	public class InterventionReportItemCacheService : CacheServiceBase<InterventionReportItemMetadataRaw>, IInterventionReportItemCacheService
	{
		private readonly IInterventionReportItemRequest _interventionReportItemRequest;
		private readonly IInterventionReportItemCache   _interventionReportItemCache;

		public InterventionReportItemCacheService(IInterventionReportItemRequest interventionReportItemRequest, IInterventionReportItemCache  interventionReportItemCache, ISettingsService settingsService) : base(interventionReportItemCache, settingsService)
		{
			this._interventionReportItemRequest = interventionReportItemRequest;
			this._interventionReportItemCache   = interventionReportItemCache;
		}

		protected override async System.Threading.Tasks.Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
		{
			var result = await InternalUpdateCache(serverUri, 1, fromDate);

			// The ToRaw mapping is lazy and is carried out when Insert enumerates the sequence.
			// Items from pages before a failure are inserted too.
			await this._interventionReportItemCache.Insert(result.Item3.Select(i => i.ToRaw()));

			if (result.Item1)
				await UpdateMetadataCache(result.Item2);

			return result.Item1;
		}

		private async System.Threading.Tasks.Task<Tuple<bool, string, IEnumerable<InterventionReportItemJson>>> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
		{
			var httpRequestResult = await this._interventionReportItemRequest.Get(serverUri, page, fromDate);

			// Failure on any page makes the whole update report false, because the callers on
			// earlier pages AND this flag in.
			if (httpRequestResult.IsLeft)
				return Tuple.Create(false, string.Empty, Enumerable.Empty<InterventionReportItemJson>());

			PaginateData<InterventionReportItemJson> result  = httpRequestResult.R;
			Tuple<bool, string, IEnumerable<InterventionReportItemJson>> dataTmp = Tuple.Create(true, result.LatestUpdatedDate, result.Entries.AsEnumerable());

			if (page >= result.TotalPages)
				return dataTmp;

			var interventionDataTmp = await InternalUpdateCache(serverUri, (page + 1), fromDate);
			// The date taken is the deepest page's, which is empty if that page failed. The
			// metadata step never sees it in that case, because the flag is false.
			return Tuple.Create((interventionDataTmp.Item1 && dataTmp.Item1), interventionDataTmp.Item2, dataTmp.Item3.Concat(interventionDataTmp.Item3));
		}
	}
}

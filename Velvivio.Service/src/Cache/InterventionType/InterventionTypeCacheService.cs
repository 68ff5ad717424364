/*
 * Fetches intervention types changed since a date from a server and stores them in the
 * intervention type cache. UpdateCache starts InternalUpdateCache at page 1, which requests that
 * page and recurses until TotalPages is reached, concatenating the JSON entries of each page. The
 * gathered types are converted with ToRaw and inserted. The last page's LatestUpdatedDate is
 * passed to UpdateMetadataCache only when no request failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvivio.DataSource.Cache.InterventionType;
using Velvivio.DataSource.InterventionType;
using Velvivio.Model;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Model.Intervention.Type.Json;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Cache.InterventionType
{
	public class InterventionTypeCacheService: CacheServiceBase<InterventionTypeMetadataRaw>, IInterventionTypeCacheService
	{
		private readonly IInterventionTypeRequest _interventionTypeRequest;
		private readonly IInterventionTypeCache   _interventionTypeCache;

		public InterventionTypeCacheService(IInterventionTypeRequest interventionTypeRequest, IInterventionTypeCache interventionTypeCache, ISettingsService settingsService): base(interventionTypeCache, settingsService)
		{
			this._interventionTypeRequest = interventionTypeRequest;
			this._interventionTypeCache   = interventionTypeCache;
		}

		protected override async System.Threading.Tasks.Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
		{
			var result = await InternalUpdateCache(serverUri, 1, fromDate);

			// Inserted before checking success, so types from pages fetched before a failed
			// request are still cached.
			await this._interventionTypeCache.Insert(result.Item3.Select(e => e.ToRaw()));

			if (result.Item1)
				await UpdateMetadataCache(result.Item2);

			return result.Item1;
		}

		private async System.Threading.Tasks.Task<Tuple<bool, string, IEnumerable<InterventionTypeJson>>> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
		{
			var httpRequestResult = await this._interventionTypeRequest.Get(serverUri, page, fromDate);

			if (httpRequestResult.IsLeft)
				return Tuple.Create(false, string.Empty, Enumerable.Empty<InterventionTypeJson>());

			PaginateData<InterventionTypeJson> result  = httpRequestResult.R;
			Tuple<bool, string, IEnumerable<InterventionTypeJson>> dataTmp = Tuple.Create(true, result.LatestUpdatedDate, result.Entries.AsEnumerable());

			// Ends the recursion at the last page. A TotalPages of 0 or 1 means only page 1 is
			// requested.
			if (page >= result.TotalPages)
				return dataTmp;

			var interventionDataTmp = await InternalUpdateCache(serverUri, (page + 1), fromDate);
			// Combines the later pages' result with this page's: entries are ordered by page, and
			// the date comes from the last page fetched.
			return Tuple.Create((interventionDataTmp.Item1 && dataTmp.Item1), interventionDataTmp.Item2, dataTmp.Item3.Concat(interventionDataTmp.Item3));
		}
	}
}

/*
 * Fetches interventions changed since a date from a server and writes them into two caches: the
 * intervention rows and their custom fields. InternalUpdateCache walks the pages from 1 onward by
 * calling itself once per remaining page and concatenating each page's JSON entries after the
 * previous ones. UpdateCache converts the collected interventions twice, with ToRaw and
 * ToCustomFieldsRaw, and inserts each set. It then records the latest-updated date through
 * UpdateMetadataCache if every page was fetched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvivio.DataSource.Cache.Intervention;
using Velvivio.DataSource.Cache.Intervention.CustomField;
using Velvivio.DataSource.Intervention;
using Velvivio.Model;
using Velvivio.Model.Intervention.Json;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Cache.Intervention
{
	public class InterventionCacheService : CacheServiceBase<InterventionMetadataRaw>, IInterventionCacheService
	{
		private readonly IInterventionRequest              _interventionRequest;
		private readonly IInterventionCustomFieldCache     _customFieldCache;
		private readonly IInterventionCache                _interventionCache;

		public InterventionCacheService(IInterventionRequest interventionRequest, IInterventionCache interventionCache, IInterventionCustomFieldCache customFieldCache, ISettingsService settingsService) : base(interventionCache, settingsService)
		{
			_interventionRequest = interventionRequest;
			_interventionCache   = interventionCache;
			_customFieldCache    = customFieldCache;
		}

		protected override async System.Threading.Tasks.Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
		{
			var result = await InternalUpdateCache(serverUri, 1, fromDate);

			await this._interventionCache.Insert(result.Item3.Select(i => i.ToRaw()));
			// Custom fields come from the same fetched interventions, and each Insert enumerates
			// the combined lazy sequence on its own.
			await this._customFieldCache.Insert(result.Item3.Select(i => i.ToCustomFieldsRaw()));

			if (result.Item1)
				await UpdateMetadataCache(result.Item2);

			return result.Item1;
		}

		private async System.Threading.Tasks.Task<Tuple<bool, string, IEnumerable<InterventionJson>>> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
		{
			var httpRequestResult = await this._interventionRequest.Get(serverUri, page, fromDate);

			if (httpRequestResult.IsLeft)
				return Tuple.Create(false, string.Empty, Enumerable.Empty<InterventionJson>());

			PaginateData<InterventionJson> result  = httpRequestResult.R;
			Tuple<bool, string, IEnumerable<InterventionJson>> dataTmp = Tuple.Create(true, result.LatestUpdatedDate, result.Entries.AsEnumerable());

			if (page >= result.TotalPages)
				return dataTmp;

			var interventionDataTmp = await InternalUpdateCache(serverUri, (page + 1), fromDate);
			// Pages are combined from the last one back. With TotalPages 2, page 2 returns its
			// entries and date, then page 1 puts its own entries first and keeps page 2's date.
			return Tuple.Create((interventionDataTmp.Item1 && dataTmp.Item1), interventionDataTmp.Item2, dataTmp.Item3.Concat(interventionDataTmp.Item3));
		}
	}
}

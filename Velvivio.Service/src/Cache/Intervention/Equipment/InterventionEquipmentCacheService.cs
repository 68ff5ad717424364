/*
 * Synchronises intervention equipment records changed since a date from a server into the
 * equipment cache. InternalUpdateCache requests one page, then calls itself for the next page
 * until TotalPages is reached, joining the entries in page order. UpdateCache stores the raw
 * entries it gets back. It passes the latest-updated date to the base class's UpdateMetadataCache
 * only when no page request failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvivio.DataSource.Cache.Intervention.Equipment;
using Velvivio.DataSource.Intervention.Equipment;
using Velvivio.Model;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Cache.Intervention.Equipment
{
	public class InterventionEquipmentCacheService: CacheServiceBase<InterventionEquipmentMetadataRaw>, IInterventionEquipmentCacheService
	{
		private readonly IInterventionEquipmentRequest _equipmentRequest;
		private readonly IInterventionEquipmentCache   _equipmentCache;

		public InterventionEquipmentCacheService(IInterventionEquipmentRequest equipmentRequest, IInterventionEquipmentCache equipmentCache, ISettingsService settingsService) : base(equipmentCache, settingsService)
		{
			this._equipmentRequest = equipmentRequest;
			this._equipmentCache   = equipmentCache;
		}

		protected override async System.Threading.Tasks.Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
		{
			var result = await InternalUpdateCache(serverUri, 1, fromDate);

			// Insert runs before the success check, so entries from pages fetched before a failure
			// still reach the cache while the metadata date is left untouched.
			await this._equipmentCache.Insert(result.Item3);

			if (result.Item1)
				await UpdateMetadataCache(result.Item2);

			return result.Item1;
		}

		private async System.Threading.Tasks.Task<Tuple<bool, string, IEnumerable<InterventionEquipmentRaw>>> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
		{
			var httpRequestResult = await this._equipmentRequest.Get(serverUri, page, fromDate);

			if (httpRequestResult.IsLeft)
				return Tuple.Create(false, string.Empty, Enumerable.Empty<InterventionEquipmentRaw>());

			PaginateData<InterventionEquipmentRaw> result  = httpRequestResult.R;
			Tuple<bool, string, IEnumerable<InterventionEquipmentRaw>> dataTmp = Tuple.Create(true, result.LatestUpdatedDate, result.Entries.AsEnumerable());

			// Stops once page reaches TotalPages, so a TotalPages of 0 or 1 still costs exactly
			// one request, for page 1.
			if (page >= result.TotalPages)
				return dataTmp;

			var interventionDataTmp = await InternalUpdateCache(serverUri, (page + 1), fromDate);
			return Tuple.Create((interventionDataTmp.Item1 && dataTmp.Item1), interventionDataTmp.Item2, dataTmp.Item3.Concat(interventionDataTmp.Item3));
		}
	}
}

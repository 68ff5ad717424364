/*
 * Pulls intervention attachment records changed since a date from a server and stores them in the
 * attachment cache. The recursive InternalUpdateCache fetches pages from 1 up to the server's
 * TotalPages. It returns a success flag, the latest-updated date and all entries. UpdateCache
 * inserts those entries, which already arrive in raw form, and only on full success hands the date
 * to the base class's UpdateMetadataCache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvivio.DataSource.Cache.Intervention.Attachment;
using Velvivio.DataSource.Intervention.Attachment;
using Velvivio.Model;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Cache.Intervention.Attachment
{
	public class InterventionAttachmentCacheService: CacheServiceBase<InterventionAttachmentMetadataRaw>, IInterventionAttachmentCacheService
	{
		private readonly IInterventionAttachmentRequest _attachmentRequest;
		private readonly IInterventionAttachmentCache   _attachmentCache;

		public InterventionAttachmentCacheService(IInterventionAttachmentRequest attachmentRequest, IInterventionAttachmentCache attachmentCache, ISettingsService settingsService) : base(attachmentCache, settingsService)
		{
			this._attachmentRequest = attachmentRequest;
			this._attachmentCache   = attachmentCache;
		}

		protected override async System.Threading.Tasks.Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
		{
			var result = await InternalUpdateCache(serverUri, 1, fromDate);

			await this._attachmentCache.Insert(result.Item3);

			if (result.Item1)
				await UpdateMetadataCache(result.Item2);

			return result.Item1;
		}

		private async System.Threading.Tasks.Task<Tuple<bool, string, IEnumerable<InterventionAttachmentRaw>>> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
		{
			var httpRequestResult = await this._attachmentRequest.Get(serverUri, page, fromDate);

			// A Left result ends the walk: this page and any later ones add no entries, the date
			// becomes empty and the flag false.
			if (httpRequestResult.IsLeft)
				return Tuple.Create(false, string.Empty, System.Linq.Enumerable.Empty<InterventionAttachmentRaw>());

			PaginateData<InterventionAttachmentRaw> result  = httpRequestResult.R;
			Tuple<bool, string, IEnumerable<InterventionAttachmentRaw>> dataTmp = Tuple.Create(true, result.LatestUpdatedDate, result.Entries.AsEnumerable());

			if (page >= result.TotalPages)
				return dataTmp;

			var interventionDataTmp = await InternalUpdateCache(serverUri, (page + 1), fromDate);
			// Both flags must be true for the combined flag to be true. The date comes from the
			// deepest page reached, so with three pages page 3's LatestUpdatedDate is reported.
			return Tuple.Create((interventionDataTmp.Item1 && dataTmp.Item1), interventionDataTmp.Item2, dataTmp.Item3.Concat(interventionDataTmp.Item3));
		}
	}
}

/*
 * Downloads intervention report attachments changed since a date from a server and saves them into
 * the report attachment cache. UpdateCache asks the recursive InternalUpdateCache for all pages
 * from page 1. InternalUpdateCache returns whether every request succeeded, the date reported by
 * the last page and the concatenated JSON entries. The entries are mapped with ToRaw and inserted,
 * then the date is handed to UpdateMetadataCache only on full success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvivio.DataSource.Cache.InterventionReport.Attachment;
using Velvivio.DataSource.InterventionReport.Attachment;
using Velvivio.Model;
using Velvivio.Model.InterventionReport.Attachment.Json;
using Velvivio.Model.InterventionReport.Raw;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Cache.InterventionReport.Attachment
{
	public class InterventionReportAttachmentCacheService : CacheServiceBase<InterventionReportAttachmentMetadataRaw>, IInterventionReportAttachmentCacheService
	{
		private readonly IInterventionReportAttachmentRequest _attachmentRequest;
		private readonly IInterventionReportAttachmentCache   _attachmentCache;

		public InterventionReportAttachmentCacheService(IInterventionReportAttachmentRequest attachmentRequest, IInterventionReportAttachmentCache attachmentCache, ISettingsService settingsService) : base(attachmentCache, settingsService)
		{
			this._attachmentRequest = attachmentRequest;
			this._attachmentCache   = attachmentCache;
		}

		protected override async System.Threading.Tasks.Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
		{
			var result = await InternalUpdateCache(serverUri, 1, fromDate);

			// Insert happens before the success test, so a partial download still stores the
			// attachments gathered so far.
			await this._attachmentCache.Insert(result.Item3.Select(a => a.ToRaw()));

			if (result.Item1)
				await UpdateMetadataCache(result.Item2);

			return result.Item1;
		}

		private async System.Threading.Tasks.Task<Tuple<bool, string, IEnumerable<InterventionReportAttachmentJson>>> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
		{
			var httpRequestResult = await this._attachmentRequest.Get(serverUri, page, fromDate);

			// On a Left result the empty date and empty entry list mean nothing from this page
			// onward is kept.
			if (httpRequestResult.IsLeft)
				return Tuple.Create(false, string.Empty, Enumerable.Empty<InterventionReportAttachmentJson>());

			PaginateData<InterventionReportAttachmentJson> result  = httpRequestResult.R;
			Tuple<bool, string, IEnumerable<InterventionReportAttachmentJson>> dataTmp = Tuple.Create(true, result.LatestUpdatedDate, result.Entries.AsEnumerable());

			if (page >= result.TotalPages)
				return dataTmp;

			var interventionDataTmp = await InternalUpdateCache(serverUri, (page + 1), fromDate);
			// The recursion goes one level deeper per page, and the flag is only true when this
			// page and all later pages succeeded.
			return Tuple.Create((interventionDataTmp.Item1 && dataTmp.Item1), interventionDataTmp.Item2, dataTmp.Item3.Concat(interventionDataTmp.Item3));
		}
	}
}

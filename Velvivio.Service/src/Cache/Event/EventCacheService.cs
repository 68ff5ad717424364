/*
 * Downloads events changed since a given date from a server, page by page, and stores them in the
 * local event cache. UpdateCache starts the recursive InternalUpdateCache at page 1. Each call
 * requests one page and, while pages remain, recurses for the next and appends that page's entries
 * to its own. The JSON entries are converted with ToRaw and then inserted. The last page's
 * LatestUpdatedDate goes to UpdateMetadataCache only when every page request succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvivio.DataSource.Cache.Event;
using Velvivio.DataSource.Event;
using Velvivio.Model;
using Velvivio.Model.Event.Json;
using Velvivio.Model.Event.Raw;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Cache.Event
{
	public class EventCacheService : CacheServiceBase<EventMetadataRaw>, IEventCacheService
	{
		private readonly IEventRequest _eventRequest;
		/// <summary>
		/// Same instance handed to the base constructor, kept here with its specific type so Insert
		/// can be called.
		/// </summary>
		private readonly IEventCache   _eventCache;

		public EventCacheService(IEventRequest eventRequest, IEventCache eventCache, ISettingsService settingsService): base(eventCache, settingsService)
		{
			this._eventRequest = eventRequest;
			this._eventCache   = eventCache;
		}

		protected override async System.Threading.Tasks.Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
		{
			var result = await InternalUpdateCache(serverUri, 1, fromDate);

			// Runs whatever the success flag is, so events from pages fetched before a failing
			// page are still stored.
			await this._eventCache.Insert(result.Item3.Select(e => e.ToRaw()));

			if (result.Item1)
				await UpdateMetadataCache(result.Item2);

			return result.Item1;
		}

		private async System.Threading.Tasks.Task<Tuple<bool, string, IEnumerable<EventJson>>> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
		{
			var httpRequestResult = await this._eventRequest.Get(serverUri, page, fromDate);

			if (httpRequestResult.IsLeft)
				return Tuple.Create(false, string.Empty, Enumerable.Empty<EventJson>());

			PaginateData<EventJson> result  = httpRequestResult.R;
			Tuple<bool, string, IEnumerable<EventJson>> dataTmp = Tuple.Create(true, result.LatestUpdatedDate, result.Entries.AsEnumerable());

			if (page >= result.TotalPages)
				return dataTmp;

			var eventDataTmp = await InternalUpdateCache(serverUri, (page + 1), fromDate);
			return Tuple.Create((eventDataTmp.Item1 && dataTmp.Item1), eventDataTmp.Item2, dataTmp.Item3.Concat(eventDataTmp.Item3));
		}
	}
}

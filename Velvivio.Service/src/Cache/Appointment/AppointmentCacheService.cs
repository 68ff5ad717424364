/*
 * Refreshes the local appointment cache by fetching every page of server changes since a given
 * date and inserting the combined entries. The stored metadata is advanced only when every page
 * arrived. UpdateCache overrides the CacheServiceBase hook and uses its UpdateMetadataCache, while
 * the recursive InternalUpdateCache walks the pages and merges their status, latest date and
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Appointment;
using Velvivio.DataSource.Cache.Appointment;
using Velvivio.Model.Appointment.Raw;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;

namespace Velvivio.Service.Cache.Appointment
{
    public class AppointmentCacheService : CacheServiceBase<AppointmentMetadataRaw>, IAppointmentCacheService
    {
        private readonly IAppointmentRequest _appointmentRequest;

        private readonly IAppointmentCache _appointmentCache;

        public AppointmentCacheService(IAppointmentRequest appointmentRequest,
                                       IAppointmentCache appointmentCache,
                                       ISettingsService settingsService)
            : base(appointmentCache, settingsService)
        {
            _appointmentRequest = appointmentRequest;
            _appointmentCache = appointmentCache;
        }

        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var (status, latestUpdatedDate, newData) = await InternalUpdateCache(serverUri, 1, fromDate);
            // Entries are inserted even when a later page failed, so pages fetched before the
            // failure still reach the cache.
            await _appointmentCache.Insert(newData);

            // The metadata takes the latest updated date reported by the last page fetched. It is
            // left unchanged after any failure.
            if (status)
            {
                await UpdateMetadataCache(latestUpdatedDate);
            }

            return status;
        }

        /// <summary>
        /// Recurses from page 1 while page is below TotalPages. With three pages, page 3 returns
        /// (true, d3, e3), and pages 2 and 1 combine this into (true, d3, e1+e2+e3). If page 3
        /// fails, the result is (false, empty, e1+e2) instead.
        /// </summary>
        private async Task<(bool, string, IEnumerable<AppointmentRaw>)> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
        {
            var appointmentRequestAsync = await _appointmentRequest.Get(serverUri, page, fromDate);
            if (appointmentRequestAsync.IsLeft)
            {
                return (false, string.Empty, Enumerable.Empty<AppointmentRaw>());
            }

            var paginate = appointmentRequestAsync.R;
            var dataTmp = (true, paginate.LatestUpdatedDate, paginate.Entries.AsEnumerable());

            if (page < paginate.TotalPages)
            {
                var dataNext = await InternalUpdateCache(serverUri, page + 1, fromDate);
                return (dataNext.Item1 && dataTmp.Item1, dataNext.Item2, dataTmp.Item3.Concat(dataNext.Item3));
            }

            return dataTmp;
        }
    }
}

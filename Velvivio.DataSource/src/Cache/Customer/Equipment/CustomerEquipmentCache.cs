/*
 * Caches customer equipment records and their metadata in the shared SQLite store, using
 * insert-or-replace so that saving again overwrites a row. Reads filter with an expression in the
 * store and then build ICustomerEquipmentInfo objects with the caller's builder. A lookup by id
 * uses the Guid's string form, and it gives null when no row exists.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Customer.Raw;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.Customer.Equipment
{
    public class CustomerEquipmentCache : ICustomerEquipmentCache
    {
        private readonly ISQLiteCache _sqliteCache;

        public CustomerEquipmentCache(ISQLiteCache sqliteCache)
        {
            _sqliteCache = sqliteCache;
        }

        public async Task Insert(IEnumerable<CustomerEquipmentInfoRaw> equipments)
        {
            await _sqliteCache.InsertOrReplaceAllAsync(equipments)
                .ConfigureAwait(false);
        }

        public async Task Insert(CustomerEquipmentInfoRaw equipment)
        {
            await _sqliteCache.InsertOrReplaceAsync(equipment)
                .ConfigureAwait(false);
        }

        public async Task<IList<ICustomerEquipmentInfo>> Select(Expression<Func<CustomerEquipmentInfoRaw, bool>> predicateExpr,
            Func<CustomerEquipmentInfoRaw, ICustomerEquipmentInfo> builder)
        {
            // Only the matching rows come back from the store. Building them runs on a pool thread
            // so that the caller's builder is not run inline.
            var equipments = await _sqliteCache.SelectAsync(predicateExpr)
               .ConfigureAwait(false);

            return await Task.Run(() => equipments.Select(builder).ToList())
                .ConfigureAwait(false);
        }

        public async Task<ICustomerEquipmentInfo> Find(Guid id, Func<CustomerEquipmentInfoRaw, ICustomerEquipmentInfo> builder)
        {
            var raw = await _sqliteCache.FindAsync<CustomerEquipmentInfoRaw>(id.ToString())
                .ConfigureAwait(false);

            // The builder runs only when a row was found; otherwise the result is null.
            return raw is null ? null : builder(raw);
        }

        public async Task InsertMetadata(CustomerEquipmentInfoMetadataRaw metadata)
        {
            await _sqliteCache.InsertOrReplaceAsync(metadata)
                .ConfigureAwait(false);
        }

        public async Task Remove(Guid id)
        {
            // Only the equipment row goes; metadata and attachment rows are not touched by this
            // call.
            await _sqliteCache.DeleteAsync<CustomerEquipmentInfoRaw>(id.ToString())
                .ConfigureAwait(false);
        }

        public async Task RemoveAll()
        {
            // Both tables are cleared at the same time. WhenAll finishes after both deletes, and
            // it throws if either one failed.
            var tasks = new[]
            {
                _sqliteCache.DeleteAllAsync<CustomerEquipmentInfoMetadataRaw>(),
                _sqliteCache.DeleteAllAsync<CustomerEquipmentInfoRaw>()
            };

            await Task.WhenAll(tasks).ConfigureAwait(false);
        }
    }
}

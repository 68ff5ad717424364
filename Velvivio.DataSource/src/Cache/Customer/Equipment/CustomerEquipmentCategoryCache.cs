/*
 * Caches equipment category rows in the shared SQLite store, one at a time or in batches, together
 * with their metadata. Select reads every row ordered by name and maps each through a builder the
 * caller supplies, on the thread pool. Find maps one row by its Guid id. Remove deletes a single
 * row, and RemoveAll clears rows and metadata together. The injected cache is the only state.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Customer.Raw;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.Customer.Equipment
{
    public class CustomerEquipmentCategoryCache : ICustomerEquipmentCategoryCache
    {
        readonly ISQLiteCache _sqliteCache;
        public CustomerEquipmentCategoryCache(ISQLiteCache sqliteCache)
        {
            this._sqliteCache = sqliteCache;
        }

        public async Task Insert(IEnumerable<CustomerEquipmentCategoryInfoRaw> categories)
        {
            await this._sqliteCache.InsertOrReplaceAllAsync(categories)
                .ConfigureAwait(false);
        }

        public async Task Insert(CustomerEquipmentCategoryInfoRaw category)
        {
            await this._sqliteCache.InsertOrReplaceAsync(category)
                .ConfigureAwait(false);
        }

        public async Task<IList<ICustomerEquipmentCategoryInfo>> Select(Func<CustomerEquipmentCategoryInfoRaw, ICustomerEquipmentCategoryInfo> builder)
        {
            // No filter is applied here, only ordering by Name, so the builder receives every
            // category in name order and the returned list keeps that order.
            var equipmentCategories = await this._sqliteCache.SelectAsync<CustomerEquipmentCategoryInfoRaw, string>(e => e.Name, true)
                .ConfigureAwait(false);

            // The list is materialized inside Task.Run so the builder runs there rather than when
            // the caller enumerates the result.
            return await Task.Run(() =>
                equipmentCategories
                    .Select(builder)
                    .ToList())
                .ConfigureAwait(false);
        }

        public async Task<ICustomerEquipmentCategoryInfo> Find(Guid id, Func<CustomerEquipmentCategoryInfoRaw, ICustomerEquipmentCategoryInfo> builder)
        {
            var skunkInfo = await this._sqliteCache.FindAsync<CustomerEquipmentCategoryInfoRaw>(id.ToString())
                .ConfigureAwait(false);

            // Returns null for an id with no row, and the builder is not invoked in that case.
            return skunkInfo is null ? null : builder(skunkInfo);
        }

        public async Task InsertMetadata(CustomerEquipmentCategoryInfoMetadataRaw metadata)
        {
            await this._sqliteCache.InsertOrReplaceAsync(metadata)
                .ConfigureAwait(false);
        }

        public async Task Remove(Guid id)
        {
            // The Guid is turned into its default hyphenated text, so it must match the key form
            // the rows were stored under.
            await this._sqliteCache.DeleteAsync<CustomerEquipmentCategoryInfoRaw>(id.ToString())
                .ConfigureAwait(false);
        }

        public async Task RemoveAll()
        {
            // Both deletes run at the same time with no set order between them. The task faults if
            // either one fails.
            await Task.WhenAll(
                this._sqliteCache.DeleteAllAsync<CustomerEquipmentCategoryInfoMetadataRaw>(),
                this._sqliteCache.DeleteAllAsync<CustomerEquipmentCategoryInfoRaw>()
            ).ConfigureAwait(false);
        }
    }
}

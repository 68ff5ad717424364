/*
 * Caches equipment type rows and their metadata in the shared SQLite store. Rows can be inserted
 * singly or in batches. Two Select overloads read rows and map them with a builder the caller
 * supplies on the thread pool: one returns every row ordered by name, and the other returns only
 * rows matching a predicate. Find maps one row by Guid. Remove and RemoveAll delete one row, or
 * clear rows and metadata together. The injected cache is the only state.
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
    public class CustomerEquipmentTypeCache : ICustomerEquipmentTypeCache
    {
        readonly ISQLiteCache _sqliteCache;
        public CustomerEquipmentTypeCache(ISQLiteCache sqliteCache)
        {
            this._sqliteCache = sqliteCache;
        }

        public async Task Insert(IEnumerable<CustomerEquipmentTypeInfoRaw> types)
        {
            await this._sqliteCache.InsertOrReplaceAllAsync(types)
                .ConfigureAwait(false);
        }

        public async Task Insert(CustomerEquipmentTypeInfoRaw type)
        {
            await this._sqliteCache.InsertOrReplaceAsync(type)
                .ConfigureAwait(false);
        }

        public async Task<IList<ICustomerEquipmentTypeInfo>> Select(Func<CustomerEquipmentTypeInfoRaw, ICustomerEquipmentTypeInfo> builder)
        {
            // Orders by Name with no filter, so all types come back in name order.
            var equipmentTypes = await this._sqliteCache.SelectAsync<CustomerEquipmentTypeInfoRaw, string>(e => e.Name, true)
                .ConfigureAwait(false);

            return await Task.Run(() =>
                equipmentTypes
                    .Select(builder)
                    .ToList())
                .ConfigureAwait(false);
        }

        /// <summary>
        /// This overload passes only the predicate and asks for no ordering, so rows arrive in
        /// whatever order the cache returns them. No match gives an empty list.
        /// </summary>
        public async Task<IList<ICustomerEquipmentTypeInfo>> Select(
            Expression<Func<CustomerEquipmentTypeInfoRaw, bool>> predicateExpr,
            Func<CustomerEquipmentTypeInfoRaw, ICustomerEquipmentTypeInfo> builder)
        {
            var equipmentTypes = await this._sqliteCache.SelectAsync(predicateExpr)
                .ConfigureAwait(false);

            // ToList runs inside Task.Run, so each builder call happens on the thread pool and not
            // during later enumeration.
            return await Task.Run(() =>
                equipmentTypes
                    .Select(builder)
                    .ToList())
                .ConfigureAwait(false);
        }

        public async Task<ICustomerEquipmentTypeInfo> Find(Guid id, Func<CustomerEquipmentTypeInfoRaw, ICustomerEquipmentTypeInfo> builder)
        {
            var skunkInfo = await this._sqliteCache.FindAsync<CustomerEquipmentTypeInfoRaw>(id.ToString())
                .ConfigureAwait(false);

            // An id with no row returns null, and the builder is not called.
            return skunkInfo is null ? null : builder(skunkInfo);
        }

        public async Task InsertMetadata(CustomerEquipmentTypeInfoMetadataRaw metadata)
        {
            await this._sqliteCache.InsertOrReplaceAsync(metadata)
                .ConfigureAwait(false);
        }

        public async Task Remove(Guid id)
        {
            // The Guid is passed as its default hyphenated string and must match the key form the
            // rows were stored with.
            await this._sqliteCache.DeleteAsync<CustomerEquipmentTypeInfoRaw>(id.ToString())
                .ConfigureAwait(false);
        }

        public async Task RemoveAll()
        {
            // Metadata and row deletes run at the same time with no order between them. Either
            // failing faults the returned task.
            await Task.WhenAll(
                this._sqliteCache.DeleteAllAsync<CustomerEquipmentTypeInfoMetadataRaw>(),
                this._sqliteCache.DeleteAllAsync<CustomerEquipmentTypeInfoRaw>()
            ).ConfigureAwait(false);
        }
    }
}

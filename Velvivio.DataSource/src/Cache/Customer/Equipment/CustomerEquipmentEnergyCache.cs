/*
 * Keeps equipment energy rows and their metadata in the shared SQLite cache. A batch of rows is
 * written in one call. Select returns every row ordered by name, mapped through a builder the
 * caller supplies. Find maps a single row looked up by Guid. RemoveAll clears rows and metadata at
 * once, and the injected cache is the only state the class holds.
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
    public class CustomerEquipmentEnergyCache : ICustomerEquipmentEnergyCache
    {
        readonly ISQLiteCache _sqliteCache;
        public CustomerEquipmentEnergyCache(ISQLiteCache sqliteCache)
        {
            this._sqliteCache = sqliteCache;
        }

        public async Task Insert(IEnumerable<CustomerEquipmentEnergyInfoRaw> energies)
        {
            await this._sqliteCache.InsertOrReplaceAllAsync(energies)
                .ConfigureAwait(false);
        }

        public async Task<IList<ICustomerEquipmentEnergyInfo>> Select(Func<CustomerEquipmentEnergyInfoRaw, ICustomerEquipmentEnergyInfo> builder)
        {
            // Every row is read, ordered by Name, so the mapped list comes back in name order.
            var equipmentEnergies = await this._sqliteCache.SelectAsync<CustomerEquipmentEnergyInfoRaw, string>(e => e.Name, true)
                .ConfigureAwait(false);

            // ToList runs inside Task.Run so the builder does its work on the thread pool rather
            // than during later enumeration.
            return await Task.Run(() =>
                equipmentEnergies
                    .Select(builder)
                    .ToList())
                .ConfigureAwait(false);
        }

        public async Task<ICustomerEquipmentEnergyInfo> Find(Guid id, Func<CustomerEquipmentEnergyInfoRaw, ICustomerEquipmentEnergyInfo> builder)
        {
            var skunkInfo = await this._sqliteCache.FindAsync<CustomerEquipmentEnergyInfoRaw>(id.ToString())
                .ConfigureAwait(false);

            // A missing row gives null directly, and the builder is only called with a row that
            // was found.
            return skunkInfo is null ? null : builder(skunkInfo);
        }

        public async Task InsertMetadata(CustomerEquipmentEnergyInfoMetadataRaw metadata)
        {
            await this._sqliteCache.InsertOrReplaceAsync(metadata)
                .ConfigureAwait(false);
        }

        public async Task RemoveAll()
        {
            // Metadata and rows are deleted at the same time and awaited together. A failure in
            // either faults the returned task.
            await Task.WhenAll(
                this._sqliteCache.DeleteAllAsync<CustomerEquipmentEnergyInfoMetadataRaw>(),
                this._sqliteCache.DeleteAllAsync<CustomerEquipmentEnergyInfoRaw>()
            ).ConfigureAwait(false);
        }
    }
}

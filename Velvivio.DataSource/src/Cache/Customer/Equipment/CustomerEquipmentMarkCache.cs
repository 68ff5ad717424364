/*
 * Caches equipment mark rows and their metadata in the shared SQLite store. Rows can be written
 * singly or as a batch. Select reads all rows ordered by name and maps them on the thread pool
 * with a builder the caller supplies. Find maps one row by Guid, Remove deletes one row by Guid,
 * and RemoveAll clears rows and metadata together. The class holds nothing but the injected cache.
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
    public class CustomerEquipmentMarkCache : ICustomerEquipmentMarkCache
    {
        readonly ISQLiteCache _sqliteCache;
        public CustomerEquipmentMarkCache(ISQLiteCache sqliteCache)
        {
            this._sqliteCache = sqliteCache;
        }

        public async Task Insert(IEnumerable<CustomerEquipmentMarkInfoRaw> marks)
        {
            await this._sqliteCache.InsertOrReplaceAllAsync(marks)
                .ConfigureAwait(false);
        }

        public async Task Insert(CustomerEquipmentMarkInfoRaw mark)
        {
            await this._sqliteCache.InsertOrReplaceAsync(mark)
                .ConfigureAwait(false);
        }

        public async Task<IList<ICustomerEquipmentMarkInfo>> Select(Func<CustomerEquipmentMarkInfoRaw, ICustomerEquipmentMarkInfo> builder)
        {
            // No predicate is given, so every mark row is returned, sorted by Name before mapping.
            var equipmentMarks = await this._sqliteCache.SelectAsync<CustomerEquipmentMarkInfoRaw, string>(e => e.Name, true)
                .ConfigureAwait(false);

            // The mapping is forced with ToList inside Task.Run, so the builder runs on the thread
            // pool instead of on the caller's thread at enumeration time.
            return await Task.Run(() =>
                equipmentMarks
                    .Select(builder)
                    .ToList())
                .ConfigureAwait(false);
        }

        public async Task<ICustomerEquipmentMarkInfo> Find(Guid id, Func<CustomerEquipmentMarkInfoRaw, ICustomerEquipmentMarkInfo> builder)
        {
            var skunkInfo = await this._sqliteCache.FindAsync<CustomerEquipmentMarkInfoRaw>(id.ToString())
                .ConfigureAwait(false);

            // Yields null when no row has this id, skipping the builder.
            return skunkInfo is null ? null : builder(skunkInfo);
        }

        public async Task InsertMetadata(CustomerEquipmentMarkInfoMetadataRaw metadata)
        {
            await this._sqliteCache.InsertOrReplaceAsync(metadata)
                .ConfigureAwait(false);
        }

        public async Task Remove(Guid id)
        {
            // Deletion keys on the Guid's default hyphenated string, the same form Find looks up.
            await this._sqliteCache.DeleteAsync<CustomerEquipmentMarkInfoRaw>(id.ToString())
                .ConfigureAwait(false);
        }

        public async Task RemoveAll()
        {
            // The two deletes are started together and run at the same time. The returned task
            // completes when both finish and faults if either fails.
            await Task.WhenAll(
                this._sqliteCache.DeleteAllAsync<CustomerEquipmentMarkInfoMetadataRaw>(),
                this._sqliteCache.DeleteAllAsync<CustomerEquipmentMarkInfoRaw>()
            ).ConfigureAwait(false);
        }
    }
}

/*
 * Caches intervention equipment rows and their metadata in SQLite, and builds equipment info
 * objects from stored rows with an asynchronous builder. Rows are written with insert-or-replace
 * calls and removed by their Guid key in string form. RemoveAll wipes the equipment and metadata
 * rows together.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Intervention.Equipment;
using Velvivio.Model.Intervention.Raw;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.Intervention.Equipment
{
    public class InterventionEquipmentCache : IInterventionEquipmentCache
    {
        private readonly ISQLiteCache _sqliteCache;

        public InterventionEquipmentCache(ISQLiteCache sqliteCache) => _sqliteCache = sqliteCache;

        public async Task Insert(InterventionEquipmentRaw equipment) => await _sqliteCache.InsertOrReplaceAsync(equipment).ConfigureAwait(false);

        public async Task Insert(IEnumerable<InterventionEquipmentRaw> equipments) => await _sqliteCache.InsertOrReplaceAllAsync(equipments).ConfigureAwait(false);

        /// <summary>
        /// The builder tasks for all matching rows start together, and Task.WhenAll waits for every
        /// one of them. Results keep the order of the selected rows: rows A, B, C give build(A),
        /// build(B), build(C) even if C finishes first. One failing builder faults the whole call.
        /// </summary>
        public async Task<IList<IInterventionEquipmentInfo>> Select(System.Linq.Expressions.Expression<Func<InterventionEquipmentRaw, bool>> predicateExpr, Func<InterventionEquipmentRaw, Task<IInterventionEquipmentInfo>> builder)
            => (await Task.WhenAll((await _sqliteCache.SelectAsync(predicateExpr).ConfigureAwait(false)).Select(builder)).ConfigureAwait(false)).ToList();

        #region IMetadataCache
        public async Task InsertMetadata(InterventionEquipmentMetadataRaw metadata) => await _sqliteCache.InsertOrReplaceAsync(metadata).ConfigureAwait(false);
        #endregion

        #region IRemoveCache
        public async Task Remove(Guid id) => await _sqliteCache.DeleteAsync<InterventionEquipmentRaw>(id.ToString()).ConfigureAwait(false);

        /// <summary>
        /// Both tables are cleared concurrently. The call completes only when both deletes have
        /// finished.
        /// </summary>
        public async Task RemoveAll() => await Task.WhenAll(
            _sqliteCache.DeleteAllAsync<InterventionEquipmentMetadataRaw>(),
            _sqliteCache.DeleteAllAsync<InterventionEquipmentRaw>()).ConfigureAwait(false);
        #endregion
    }
}

/*
 * Caches equipment attachments and their metadata in the shared SQLite store, turning raw rows
 * into ICustomerEquipmentAttachmentInfo with a builder the caller supplies. Writes use
 * insert-or-replace, and a lookup by id uses the Guid's string form. Rows can be removed singly,
 * all rows for one piece of equipment at a time, or every row along with the metadata.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Customer.Raw;
using System;
using System.Linq;
using System.Collections.Generic;
using Velvivio.Model.Customer.Equipment;
using System.Threading.Tasks;
using System.Linq.Expressions;

namespace Velvivio.DataSource.Cache.Customer.Equipment
{
    public class CustomerEquipmentAttachmentCache : ICustomerEquipmentAttachmentCache
    {
        private readonly ISQLiteCache _sqliteCache;

        public CustomerEquipmentAttachmentCache(ISQLiteCache sqliteCache)
        {
            _sqliteCache = sqliteCache;
        }

        public async Task Insert(CustomerEquipmentAttachmentInfoRaw attachment)
        {
            await _sqliteCache.InsertOrReplaceAsync(attachment)
                .ConfigureAwait(false);
        }

        public async Task Insert(IEnumerable<CustomerEquipmentAttachmentInfoRaw> attachments)
        {
            await _sqliteCache.InsertOrReplaceAllAsync(attachments)
                .ConfigureAwait(false);
        }

        public async Task<IList<ICustomerEquipmentAttachmentInfo>> Select(
            Expression<Func<CustomerEquipmentAttachmentInfoRaw, bool>> predicateExpr,
            Func<CustomerEquipmentAttachmentInfoRaw, ICustomerEquipmentAttachmentInfo> builder)
        {
            // The store does the filtering with the expression. Only the conversion through the
            // builder runs in memory, on a pool thread.
            var attachmentRaws = await _sqliteCache.SelectAsync(predicateExpr)
               .ConfigureAwait(false);

            return await Task.Run(() => attachmentRaws.Select(builder).ToList())
                .ConfigureAwait(false);
        }

        public async Task<ICustomerEquipmentAttachmentInfo> Find(Guid id, Func<CustomerEquipmentAttachmentInfoRaw, ICustomerEquipmentAttachmentInfo> builder)
        {
            // A missing id gives null and the builder is not called.
            var raw = await _sqliteCache.FindAsync<CustomerEquipmentAttachmentInfoRaw>(id.ToString())
                .ConfigureAwait(false);

            return raw is null ? null : builder(raw);
        }

        public async Task InsertMetadata(CustomerEquipmentAttachmentInfoMetadataRaw metadata)
        {
            await _sqliteCache.InsertOrReplaceAsync(metadata)
                .ConfigureAwait(false);
        }

        public async Task Remove(Guid id)
        {
            // Only the attachment row is deleted; metadata rows stay as they are.
            await _sqliteCache.DeleteAsync<CustomerEquipmentAttachmentInfoRaw>(id.ToString())
                .ConfigureAwait(false);
        }

        public async Task RemoveAll(Guid equipmentId)
        {
            // The id is turned into text once, outside the lambda, so the expression compares
            // EquipmentId with a captured string rather than calling ToString inside it.
            var sEquipmentId = equipmentId.ToString();

            await _sqliteCache.DeleteRangeAsync<CustomerEquipmentAttachmentInfoRaw>(e => e.EquipmentId == sEquipmentId)
                .ConfigureAwait(false);
        }

        public async Task RemoveAll()
        {
            // Metadata and attachment rows are cleared at the same time. If either delete fails,
            // the error surfaces only after both have finished.
            var tasks = new[]
            {
                _sqliteCache.DeleteAllAsync<CustomerEquipmentAttachmentInfoMetadataRaw>(),
                _sqliteCache.DeleteAllAsync<CustomerEquipmentAttachmentInfoRaw>()
            };

            await Task.WhenAll(tasks).ConfigureAwait(false);
        }
    }
}

/*
 * Caches customer history entries and their metadata in the shared SQLite store. Root entries come
 * back as a total plus one page. Children come back whole, with no paging. Both queries filter and
 * order in the store using the caller's expressions, and then build ICustomerHistory objects in
 * memory with the caller's builder. RemoveAll clears history and metadata at the same time.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Customer.History;
using Velvivio.Model.Customer.Raw;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.Customer.History
{
    public class CustomerHistoryCache : ICustomerHistoryCache
    {
        private readonly ISQLiteCache sqliteCache;

        public CustomerHistoryCache(ISQLiteCache sqliteCache)
        {
            this.sqliteCache = sqliteCache;
        }

        public async Task Insert(IEnumerable<CustomerHistoryRaw> clientHistoryItems) => 
            await sqliteCache.InsertOrReplaceAllAsync(clientHistoryItems)
            .ConfigureAwait(false);
        
        public async Task<Tuple<int, IList<ICustomerHistory>>> SelectRoot<TKey>(Expression<Func<CustomerHistoryRaw, bool>> predicateExpr, Expression<Func<CustomerHistoryRaw, TKey>> orderExpr, int skipCount, int takeCount, Func<CustomerHistoryRaw, ICustomerHistory> builder)
        {
            // The store applies the filter and the ordering. Skip and Take then run in memory on
            // the full ordered result.
            var customerHistories = await sqliteCache.SelectAsync(predicateExpr,
                orderExpr, false)
                .ConfigureAwait(false);

            // The count covers every matching row before paging.
            var count = customerHistories.Count();
            // For example, 45 matching rows with skipCount 40 and takeCount 10 give a count of 45
            // and five built items.
            var items = await Task.Run(() => customerHistories
                .Skip(skipCount)
                .Take(takeCount)
                .Select(builder)
                .ToList())
                .ConfigureAwait(false);

            // A List of ICustomerHistory implements IList, so this cast never gives null.
            return Tuple.Create(count, items as IList<ICustomerHistory>);
        }
                
        public async Task<IList<ICustomerHistory>> SelectChildren<TKey>(Expression<Func<CustomerHistoryRaw, bool>> predicateExpr, Expression<Func<CustomerHistoryRaw, TKey>> orderExpr, Func<CustomerHistoryRaw, ICustomerHistory> builder)
        {
            var customerHistories = await sqliteCache.SelectAsync(predicateExpr,
                orderExpr, false)
                .ConfigureAwait(false);

            // Children are not paged: every row that matches is built and returned in the store's
            // order.
            return await Task.Run(() => customerHistories.Select(builder).ToList())
                .ConfigureAwait(false);
        }

        public async Task InsertMetadata(CustomerHistoryMetadataRaw metadata)
        {
            await sqliteCache.InsertOrReplaceAsync(metadata)
                .ConfigureAwait(false);
        }

        public async Task RemoveAll()
        {
            // Metadata and history rows are deleted at the same time. A failure in either one is
            // rethrown once both have finished.
            var tasks = new[]
            {
                sqliteCache.DeleteAllAsync<CustomerHistoryMetadataRaw>(),
                sqliteCache.DeleteAllAsync<CustomerHistoryRaw>()
            };

            await Task.WhenAll(tasks).ConfigureAwait(false);
        }
    }
}

/*
 * Stores and reads customer records and their metadata through a shared SQLite cache, turning each
 * raw row into an ICustomerInfo with a builder the caller supplies. Writes use insert-or-replace,
 * so writing the same key again overwrites the row instead of adding a second one. Two paging
 * queries return a (search text, total, page) tuple. One orders and pages inside the store, and
 * the other loads every row and then filters, sorts and pages in memory. Both turn every failure
 * into an empty page with a total of zero. RemoveAll clears the metadata table and the customer
 * table at the same time.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Customer;
using Velvivio.Model.Customer.Raw;
using Velvivio.Toolkit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.Customer
{
    public class CustomerCache : ICustomerCache
    {
        /// <summary>
        /// Every read, write and delete goes through this one instance, which is set in the
        /// constructor and never replaced.
        /// </summary>
        private readonly ISQLiteCache _sqliteCache;

        public CustomerCache(ISQLiteCache sqliteCache)
        {
            _sqliteCache = sqliteCache;
        }

        public async Task Insert(CustomerInfoRaw customer)
        {
            await _sqliteCache.InsertOrReplaceAsync(customer)
                .ConfigureAwait(false);
        }

        public async Task Insert(IEnumerable<CustomerInfoRaw> customers)
        {
            await _sqliteCache.InsertOrReplaceAllAsync(customers)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// The store does the paging: orderExpr, skipCount and takeCount go straight to
        /// GetAllAsync. The count covers every cached customer whatever page is asked for. The
        /// first tuple item is always an empty string here.
        /// </summary>
        public async Task<Tuple<string, int, List<ICustomerInfo>>> Select<TKey>(Expression<Func<CustomerInfoRaw, TKey>> orderExpr, int skipCount, int takeCount, Func<CustomerInfoRaw, ICustomerInfo> builder, CancellationTokenSource cancellationTokenSource)
        {
            try
            {
                // The token also goes to Task.Run, so a token already cancelled makes the await
                // throw, and a disposed source throws as soon as its Token is read. Both cases end
                // in the outer catches.
                return await Task.Run(async () =>
                {
                    try
                    {
                        // The count is not filtered: with 120 cached customers, skip 20 and take
                        // 10, the tuple holds 120 and ten built items.
                        var customerCount = await _sqliteCache.CountAsync<CustomerInfoRaw>()
                            .ConfigureAwait(false);

                        var customerRaw = await _sqliteCache.GetAllAsync(orderExpr, skipCount, takeCount, cancellationTokenSource)
                            .ConfigureAwait(false);

                        return Tuple.Create(string.Empty, customerCount, customerRaw.Select(builder).ToList());
                    }
                    catch (ObjectDisposedException)
                    {
                        // Disposal, cancellation and every other exception give the same empty
                        // result, so a caller cannot tell a failure from an empty cache.
                        return Tuple.Create(string.Empty, 0, new List<ICustomerInfo>());
                    }
                    catch (OperationCanceledException)
                    {
                        return Tuple.Create(string.Empty, 0, new List<ICustomerInfo>());
                    }
                    catch (Exception)
                    {
                        return Tuple.Create(string.Empty, 0, new List<ICustomerInfo>());
                    }
                }, cancellationTokenSource.Token).ConfigureAwait(false);
            }
            catch (ObjectDisposedException)
            {
                return Tuple.Create(string.Empty, 0, new List<ICustomerInfo>());
            }
            catch (OperationCanceledException)
            {
                return Tuple.Create(string.Empty, 0, new List<ICustomerInfo>());
            }
            catch (Exception)
            {
                return Tuple.Create(string.Empty, 0, new List<ICustomerInfo>());
            }
        }

        /// <summary>
        /// Unlike the expression overload, this one loads every cached customer and then filters,
        /// sorts and pages in memory. The total counts only the rows that pass the predicate.
        /// </summary>
        public async Task<Tuple<string, int, List<ICustomerInfo>>> Select<TKey>(string? search, Func<CustomerInfoRaw, bool> predicate, Func<CustomerInfoRaw, TKey> order, int skipCount, int takeCount, Func<CustomerInfoRaw, ICustomerInfo> builder, CancellationTokenSource cancellationTokenSource)
        {
            try
            {
                return await Task.Run(async () =>
                {
                    try
                    {
                        var rawAll = (await _sqliteCache.GetAllAsync<CustomerInfoRaw>(cancellationTokenSource)
                            .ConfigureAwait(false))
                            .Where(predicate, cancellationTokenSource)
                            .ToList();

                        // The filtered list is kept whole so that it can give the total. For
                        // example, 25 matching rows with skipCount 20 and takeCount 10 give five
                        // built items and a total of 25.
                        var searchResult = rawAll
                            .OrderBy(order, cancellationTokenSource)
                            .Skip(skipCount, cancellationTokenSource)
                            .Take(takeCount, cancellationTokenSource)
                            .Select(builder, cancellationTokenSource)
                            .ToList();

                        // The caller's search text comes back unchanged as the first item, and it
                        // may be null.
                        return Tuple.Create(search, rawAll.Count, searchResult);
                    }
                    catch (ObjectDisposedException)
                    {
                        // A failure inside the work returns an empty string as the search text. A
                        // failure caught outside, such as a cancelled or disposed token source,
                        // returns the caller's search instead.
                        return Tuple.Create(string.Empty, 0, new List<ICustomerInfo>());
                    }
                    catch (OperationCanceledException)
                    {
                        return Tuple.Create(string.Empty, 0, new List<ICustomerInfo>());
                    }
                    catch (Exception)
                    {
                        return Tuple.Create(string.Empty, 0, new List<ICustomerInfo>());
                    }
                }, cancellationTokenSource.Token).ConfigureAwait(false);
            }
            catch (ObjectDisposedException)
            {
                return Tuple.Create(search, 0, new List<ICustomerInfo>());
            }
            catch (OperationCanceledException)
            {
                return Tuple.Create(search, 0, new List<ICustomerInfo>());
            }
            catch (Exception)
            {
                return Tuple.Create(search, 0, new List<ICustomerInfo>());
            }
        }

        public async Task<ICustomerInfo> Get(Guid id, Func<CustomerInfoRaw, ICustomerInfo> builder)
        {
            // The row is looked up by the Guid's string form. If no row is found the result is
            // null and the builder is never called.
            var raw = await _sqliteCache.FindAsync<CustomerInfoRaw>(id.ToString()).ConfigureAwait(false);
            return raw is null ? null : builder(raw);
        }

        public async Task<bool> IsExist(Func<CustomerInfoRaw, bool> predicate)
        {
            var customers = await _sqliteCache.GetAllAsync<CustomerInfoRaw>()
                .ConfigureAwait(false);

            // All rows are loaded first, and the predicate then runs in memory on a pool thread.
            // Any stops at the first match.
            return await Task.Run(() => customers.Where(predicate).Any()).ConfigureAwait(false);
        }

        public async Task InsertMetadata(CustomerInfoMetadataRaw metadata)
        {
            await _sqliteCache.InsertOrReplaceAsync(metadata)
                .ConfigureAwait(false);
        }

        public async Task RemoveAll()
        {
            // Both deletes start at once. WhenAll waits for both, and if either one fails it
            // throws only after both have finished.
            var tasks = new[]
            {
                _sqliteCache.DeleteAllAsync<CustomerInfoMetadataRaw>(),
                _sqliteCache.DeleteAllAsync<CustomerInfoRaw>()
            };

            await Task.WhenAll(tasks).ConfigureAwait(false);
        }

    }
}

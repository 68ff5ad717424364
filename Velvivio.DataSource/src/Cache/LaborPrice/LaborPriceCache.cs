/*
 * Stores labor price rows and their metadata in an SQLite cache, and reads them back as
 * ILaborPrice objects through a builder the caller supplies. Each method hands its work to the
 * shared ISQLiteCache, keyed by the id's string form for single-row reads and deletes. The search
 * overload loads the whole table and filters, sorts and maps it in memory, tagging each result
 * with its search text. Any failure or cancellation in that search comes back as an empty result,
 * not an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.LaborPrice;
using Velvivio.Model.LaborPrice.Raw;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.DataSource.Cache.LaborPrice
{
    /// <summary>
    /// Cache for labor prices and their metadata, with a cancellable in-memory search.
    /// </summary>
    public class LaborPriceCache : ILaborPriceCache
    {
        /// <summary>
        /// The only state; every read, write and delete goes through this cache.
        /// </summary>
        private readonly ISQLiteCache _sqliteCache;

        public LaborPriceCache(ISQLiteCache sqliteCache)
        {
            _sqliteCache = sqliteCache;
        }


        /// <summary>
        /// Existing rows with matching keys are replaced, not duplicated.
        /// </summary>
        public async Task Insert(IEnumerable<LaborPriceRaw> laborPrices)
        {
            await _sqliteCache.InsertOrReplaceAllAsync(laborPrices)
                .ConfigureAwait(false);
        }


        public async Task<IList<ILaborPrice>> Select(Func<LaborPriceRaw, ILaborPrice> builder)
        {
            // Null means this full load has no cancellation source.
            var laborPrices = await _sqliteCache.GetAllAsync<LaborPriceRaw>(null)
                .ConfigureAwait(false);

            // The mapping runs on a pool thread and calls the builder once per row; ToList runs it
            // fully before the task completes.
            return await Task.Run(() => laborPrices.Select(builder).ToList())
                .ConfigureAwait(false);
        }


        /// <summary>
        /// The search text is returned with the results so the caller can tell which query a late
        /// result belongs to.
        /// </summary>
        public async Task<Tuple<string, IEnumerable<ILaborPrice>>> Select<TKey>(string search, Func<LaborPriceRaw, bool> predicate,
            Func<LaborPriceRaw, TKey> order, Func<LaborPriceRaw, ILaborPrice> builder, CancellationTokenSource cancellationTokenSource)
        {
            // The outer catches cover exceptions raised when awaiting WithCancellation, which the
            // inner catches inside the task never see.
            try
            {
                return await Task.Run(async () =>
                        {
                            try
                            {
                                // The whole table is loaded and then filtered, sorted and mapped
                                // in memory, checking the cancellation source at each step.
                                var result = (await _sqliteCache.GetAllAsync<LaborPriceRaw>(cancellationTokenSource)
                                                .ConfigureAwait(false))
                                            .Where(predicate, cancellationTokenSource)
                                            .OrderBy(order, cancellationTokenSource)
                                            .Select(builder, cancellationTokenSource);

                                // ToList runs any still-deferred step of the chain here, inside
                                // the try, so its exceptions are caught below and not thrown later
                                // in the caller.
                                return Tuple.Create(search, result.ToList().AsEnumerable());
                            }
                            catch (ObjectDisposedException)
                            {
                                // Every catch pairs the original search text with an empty
                                // sequence, so callers cannot tell cancellation from failure or
                                // from no matches.
                                return Tuple.Create(search, Enumerable.Empty<ILaborPrice>());
                            }
                            catch (OperationCanceledException)
                            {
                                return Tuple.Create(search, Enumerable.Empty<ILaborPrice>());
                            }
                            catch (Exception)
                            {
                                return Tuple.Create(search, Enumerable.Empty<ILaborPrice>());
                            }
                        })
                        .WithCancellation(cancellationTokenSource)
                        .ConfigureAwait(false);
            }
            catch (ObjectDisposedException)
            {
                // Same empty result as the inner catches, for exceptions that escape the task
                // itself.
                return Tuple.Create(search, Enumerable.Empty<ILaborPrice>());
            }
            catch (OperationCanceledException)
            {
                return Tuple.Create(search, Enumerable.Empty<ILaborPrice>());
            }
            catch (Exception)
            {
                return Tuple.Create(search, Enumerable.Empty<ILaborPrice>());
            }
        }


        public async Task<ILaborPrice> Get(Guid id, Func<LaborPriceRaw, ILaborPrice> builder)
        {
            var laborPrice = await _sqliteCache.FindAsync<LaborPriceRaw>(id.ToString())
                .ConfigureAwait(false);

            // When no row matches the id the builder is not called and null is returned.
            return laborPrice == null ? null : builder(laborPrice);
        }


        public async Task InsertMetadata(LaborPriceMetadataRaw metadata)
        {
            await _sqliteCache.InsertOrReplaceAsync(metadata)
                .ConfigureAwait(false);
        }


        /// <summary>
        /// Only the labor price row is deleted; metadata rows stay until RemoveAll.
        /// </summary>
        public async Task Remove(Guid id)
        {
            await _sqliteCache.DeleteAsync<LaborPriceRaw>(id.ToString())
                .ConfigureAwait(false);
        }


        public async Task RemoveAll()
        {
            // Both tables are cleared at once; if either delete fails, the awaited task faults
            // after both have finished.
            await Task.WhenAll(
                    _sqliteCache.DeleteAllAsync<LaborPriceMetadataRaw>(),
                    _sqliteCache.DeleteAllAsync<LaborPriceRaw>())
                .ConfigureAwait(false);
        }
    }
}

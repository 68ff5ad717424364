/*
 * Stores travel packages and their metadata in the shared SQLite cache and reads them back through
 * caller-supplied builders that turn raw rows into ITravelPackage objects. Searching loads every
 * package row, then filters, orders and builds them in memory on a worker task. Read failures and
 * cancellations come back as empty results rather than exceptions, while writes and deletes pass
 * straight through to the SQLite layer.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Travel;
using Velvivio.Model.Travel.Raw;
using Velvivio.Toolkit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.Travel
{
    public class TravelPackageCache : ITravelPackageCache, IManageCache<TravelPackageMetadataRaw>, IRemoveCache, IMetadataCache<TravelPackageMetadataRaw>
    {
        /// <summary>
        /// Must be initialized before any call here; otherwise the SQLite layer throws
        /// ApplicationException before its own error handling applies.
        /// </summary>
        private readonly ISQLiteCache _sqliteCache;

        public TravelPackageCache(
            ISQLiteCache sqliteCache) => this._sqliteCache = sqliteCache;

        /// <summary>
        /// The whole batch is written in one transaction, and a row whose key already exists
        /// replaces the stored one.
        /// </summary>
        public async Task Insert(IEnumerable<TravelPackageRaw> travelPackages)
            => await _sqliteCache.InsertOrReplaceAllAsync(travelPackages)
                .ConfigureAwait(continueOnCapturedContext: false);

        /// <summary>
        /// The predicate and order are plain delegates rather than expression trees, so they cannot
        /// become SQL; every TravelPackageRaw row is read and filtered in memory.
        /// </summary>
        public async Task<Tuple<string, IEnumerable<ITravelPackage>>> Select<TKey>(
            string search,
            Func<TravelPackageRaw, bool> predicate,
            Func<TravelPackageRaw, TKey> order,
            Func<TravelPackageRaw, ITravelPackage> builder,
            System.Threading.CancellationTokenSource cancellationTokenSource)
        {
            try
            {
                // The outer catches cover cancellation or disposal of the token source raised
                // while waiting; the inner ones cover failures during loading and building.
                return await Task.Run(async () =>
                {
                    try
                    {
                        // Every matching row is built and materialized with ToList inside the try,
                        // so builder errors are caught here instead of surfacing later during
                        // enumeration.
                        var items =
                        (await _sqliteCache.GetAllAsync<TravelPackageRaw>().ConfigureAwait(continueOnCapturedContext: false))
                            .Where(predicate, cancellationTokenSource)
                                .OrderBy(order, cancellationTokenSource)
                                    .Select(builder, cancellationTokenSource)
                                        .ToList();

                        // Every return path pairs its result with the incoming search text, so
                        // even an empty result stays tied to the query that produced it.
                        return Tuple.Create(search, items.AsEnumerable());
                    }
                    // Called disposed object like cancellation.
                    catch (ObjectDisposedException)
                    {
                        return Tuple.Create(search, Enumerable.Empty<ITravelPackage>());
                    }
                    catch (OperationCanceledException e)
                    {
                        return Tuple.Create(search, Enumerable.Empty<ITravelPackage>());
                    }
                    catch (Exception)
                    {
                        return Tuple.Create(search, Enumerable.Empty<ITravelPackage>());
                    }
                }).WithCancellation(cancellationTokenSource)
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
            // Called disposed object like cancellation.
            catch (ObjectDisposedException)
            {
                return Tuple.Create(search, Enumerable.Empty<ITravelPackage>());
            }
            catch (OperationCanceledException e)
            {
                return Tuple.Create(search, Enumerable.Empty<ITravelPackage>());
            }
            catch (Exception)
            {
                return Tuple.Create(search, Enumerable.Empty<ITravelPackage>());
            }
        }

        /// <summary>
        /// The Guid is turned into its default string form, which must match the key format the
        /// rows were stored with.
        /// </summary>
        public async Task<ITravelPackage> Get(Guid id, Func<TravelPackageRaw, ITravelPackage> builder)
        {
            var travelPackage =
                await _sqliteCache.FindAsync<TravelPackageRaw>(id.ToString())
                    .ConfigureAwait(continueOnCapturedContext: false);

            // A missing row gives null without calling the builder.
            return travelPackage == null ? null : builder(travelPackage);
        }

        public async Task InsertMetadata(TravelPackageMetadataRaw metadata)
            => await _sqliteCache.InsertOrReplaceAsync(metadata)
                .ConfigureAwait(continueOnCapturedContext: false);

        /// <summary>
        /// Uses the same Guid string key form as Get.
        /// </summary>
        public async Task Remove(Guid id)
            => await _sqliteCache.DeleteAsync<TravelPackageRaw>(id.ToString())
                .ConfigureAwait(continueOnCapturedContext: false);

        /// <summary>
        /// The two tables are cleared concurrently as separate operations, not in one transaction.
        /// </summary>
        public async Task RemoveAll()
            => await Task.WhenAll(
                _sqliteCache.DeleteAllAsync<TravelPackageMetadataRaw>(),
                _sqliteCache.DeleteAllAsync<TravelPackageRaw>()
            ) 
                .ConfigureAwait(continueOnCapturedContext: false);
    }
}

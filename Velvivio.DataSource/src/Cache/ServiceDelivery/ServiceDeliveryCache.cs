/*
 * Stores service delivery rows in the shared SQLite cache and reads them back as IServiceDelivery
 * objects through a builder the caller supplies. The search loads stored rows and does the
 * filtering, ordering and building in memory. Every failure becomes an empty result that still
 * carries the search string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.ServiceDelivery;
using Velvivio.Model.ServiceDelivery.Raw;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.DataSource.Cache.ServiceDelivery;

public class ServiceDeliveryCache : IServiceDeliveryCache
{
	private readonly ISQLiteCache _sqliteCache;

	public ServiceDeliveryCache(ISQLiteCache sqliteCache)
	{
		_sqliteCache = sqliteCache;
	}

	public async Task Insert(
		IEnumerable<ServiceDeliveryRaw> serviceDeliveries)
	{
		await _sqliteCache.InsertOrReplaceAllAsync(serviceDeliveries).ConfigureAwait(false);
	}

	/// <summary>
	/// Unlike the part search, the predicate is a plain delegate rather than an expression. It is
	/// therefore applied in memory, and no count or paging comes back.
	/// </summary>
	public async Task<Tuple<string, IEnumerable<IServiceDelivery>>> Select<TKey>(
		string search,
		Func<ServiceDeliveryRaw, bool> predicate,
		Func<ServiceDeliveryRaw, TKey> order,
		Func<ServiceDeliveryRaw, IServiceDelivery> builder,
		CancellationTokenSource cancellationTokenSource)
	{
		try
		{
			return await Task.Run(async () =>
			{
				try
				{
					// Every row GetAllAsync returns is loaded before the predicate runs, so the
					// work grows with the stored rows rather than with the matches.
					var serviceDeliveries = (await _sqliteCache.GetAllAsync<ServiceDeliveryRaw>(null)
							.ConfigureAwait(false))
						.Where(predicate, cancellationTokenSource)
						.OrderBy(order, cancellationTokenSource)
						.Select(builder, cancellationTokenSource);

					// The sequence is materialised here, so filtering, ordering and building run
					// before the result is handed back.
					return Tuple.Create(search, serviceDeliveries.ToList().AsEnumerable());
				}
				catch (ObjectDisposedException)
				{
					return Tuple.Create(search, Enumerable.Empty<IServiceDelivery>());
				}
				catch (OperationCanceledException)
				{
					return Tuple.Create(search, Enumerable.Empty<IServiceDelivery>());
				}
				catch (Exception)
				{
					return Tuple.Create(search, Enumerable.Empty<IServiceDelivery>());
				}
			}).WithCancellation(cancellationTokenSource)
				.ConfigureAwait(false);
		}
		catch (ObjectDisposedException)
		{
			// These outer handlers catch failures from the cancellation wrapper itself and give
			// the same empty answer.
			return Tuple.Create(search, Enumerable.Empty<IServiceDelivery>());
		}
		catch (OperationCanceledException)
		{
			return Tuple.Create(search, Enumerable.Empty<IServiceDelivery>());
		}
		catch (Exception)
		{
			return Tuple.Create(search, Enumerable.Empty<IServiceDelivery>());
		}
	}

	public async Task<IServiceDelivery?> Get(
		Guid id,
		Func<ServiceDeliveryRaw, IServiceDelivery> builder)
	{
		// Keyed by the Guid's string form, this gives null when no row exists.
		var raw = await _sqliteCache.FindAsync<ServiceDeliveryRaw>(id.ToString()).ConfigureAwait(false);

		return raw == null ? null : builder(raw);
	}

	public async Task InsertMetadata(ServiceDeliveryMetadataRaw metadata)
	{
		await _sqliteCache.InsertOrReplaceAsync(metadata).ConfigureAwait(false);
	}

	public async Task Remove(Guid id)
	{
		await _sqliteCache.DeleteAsync<ServiceDeliveryRaw>(id.ToString()).ConfigureAwait(false);
	}

	public async Task RemoveAll()
	{
		// Metadata and rows are deleted at the same time, and the call completes when both have
		// finished.
		await Task.WhenAll(
				_sqliteCache.DeleteAllAsync<ServiceDeliveryMetadataRaw>(),
				_sqliteCache.DeleteAllAsync<ServiceDeliveryRaw>())
			.ConfigureAwait(false);
	}
}

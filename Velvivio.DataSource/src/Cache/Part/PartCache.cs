/*
 * Reads and writes part rows in a shared SQLite cache and turns each stored PartRaw into an IPart
 * with a builder the caller passes in. Writes and deletes go straight to the cache. Reads filter
 * there with an expression and then build every row, page in memory, or pass paging to the cache.
 * The search turns every failure into an empty page, while the manufacturer list throws only when
 * the cache isn't initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Part;
using Velvivio.Model.Part.Raw;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.DataSource.Cache.Part;

public class PartCache : IPartCache
{
	private readonly ISQLiteCache _sqliteCache;

	public PartCache(ISQLiteCache sqliteCache)
	{
		_sqliteCache = sqliteCache;
	}

	public async Task Insert(IEnumerable<PartRaw> parts)
	{
		await _sqliteCache.InsertOrReplaceAllAsync(parts).ConfigureAwait(false);
	}

	/// <summary>
	/// Filters in SQLite, then orders, pages and builds in memory on a thread-pool task. A failure,
	/// a cancellation or a disposed token source all give the search string, a count of 0 and an
	/// empty sequence.
	/// </summary>
	public async Task<Tuple<string, int, IEnumerable<IPart>?>> Select<TKey>(string search, Expression<Func<PartRaw, bool>> predicateExpr, Func<PartRaw, TKey> order, int skipCount, int takeCount, Func<PartRaw, IPart> builder, CancellationTokenSource cancellationTokenSource)
	{
		try
		{
			return await Task.Run(async () =>
			{
				try
				{
					var parts = await _sqliteCache.SelectAsync(predicateExpr).ConfigureAwait(false);
					
					var pagedResult = parts
						.OrderBy(order, cancellationTokenSource)
						.Skip(skipCount, cancellationTokenSource)
						.Take(takeCount, cancellationTokenSource)
						.Select(builder, cancellationTokenSource);

					// The count covers every row the predicate matched before paging, so it is the
					// query's total rather than this page's size. ToList runs the builder here, so
					// its errors reach the catches below.
					return Tuple.Create<string, int, IEnumerable<IPart>?>(search, parts.Count(), pagedResult.ToList());
				}
				catch (ObjectDisposedException)
				{
					return Tuple.Create<string, int, IEnumerable<IPart>?>(search, 0,
						Enumerable.Empty<IPart>());
				}
				catch (OperationCanceledException)
				{
					return Tuple.Create<string, int, IEnumerable<IPart>?>(search, 0,
						Enumerable.Empty<IPart>());
				}
				catch (Exception)
				{
					return Tuple.Create<string, int, IEnumerable<IPart>?>(search, 0,
						Enumerable.Empty<IPart>());
				}
			}).WithCancellation(cancellationTokenSource)
				.ConfigureAwait(false);
		}
		catch (ObjectDisposedException)
		{
			// These outer handlers catch failures from the cancellation wrapper itself and give
			// the same empty answer.
			return Tuple.Create<string, int, IEnumerable<IPart>?>(search, 0, Enumerable.Empty<IPart>());
		}
		catch (OperationCanceledException)
		{
			return Tuple.Create<string, int, IEnumerable<IPart>?>(search, 0, Enumerable.Empty<IPart>());
		}
		catch (Exception)
		{
			return Tuple.Create<string, int, IEnumerable<IPart>?>(search, 0, Enumerable.Empty<IPart>());
		}
	}

	public async Task<IPart?> Get(Guid id, Func<PartRaw, IPart> builder)
	{
		// Rows are keyed by the Guid's string form. A missing row gives null and the builder isn't
		// called.
		var raw = await _sqliteCache.FindAsync<PartRaw>(id.ToString()).ConfigureAwait(false);

		return raw == null ? null : builder(raw);
	}

	public async Task<IList<IPart>> GetBy(Expression<Func<PartRaw, bool>> predicateExpr,
		Func<PartRaw, IPart> builder)
	{
		var parts = await _sqliteCache.SelectAsync(predicateExpr).ConfigureAwait(false);

		return await Task.Run(() => { return parts.Select(builder).ToList(); })
			.ConfigureAwait(false);
	}

	public async Task<IList<IPart>> GetBy<TKey>(Expression<Func<PartRaw, bool>> predicateExpr,
		Expression<Func<PartRaw, TKey>> orderExpr, int skipCount, int takeCount,
		Func<PartRaw, IPart> builder)
	{
		// Unlike Select, the ordering, skip and take are passed with the predicate to the cache
		// instead of being applied here.
		var parts = await _sqliteCache
			.GetAllAsync(predicateExpr, orderExpr, skipCount, takeCount, null)
			.ConfigureAwait(false);

		return await Task.Run(() => { return parts.Select(builder).ToList(); })
			.ConfigureAwait(false);
	}
	
	public async Task<IList<string>> GetManufacturers()
	{
		// This check sits before the try, so an uninitialized cache throws to the caller, while a
		// failing query below returns an empty list.
		if (!_sqliteCache.IsInitialized)
		{
			throw new ApplicationException("SQLite isn't initialized");
		}
		
		try
		{
			var results = await _sqliteCache.Database!.QueryAsync<ManufacturerResult>("SELECT DISTINCT Manufacturer FROM PartRaw")
				.ConfigureAwait(false);
			// Each name goes through TryTrim, null or empty results are dropped, and the rest are
			// sorted.
			var manufacturers = results
				.Select(x => x.Manufacturer.TryTrim())
				.Where(x => !x.IsNullOrEmpty())
				.OrderBy(x => x)
				.ToList();

			return manufacturers;
		}
		catch (Exception)
		{
			return new List<string>();
		}
	}

	public async Task InsertMetadata(PartMetadataRaw metadata)
	{
		await _sqliteCache.InsertOrReplaceAsync(metadata).ConfigureAwait(false);
	}

	public async Task Remove(Guid id)
	{
		await _sqliteCache.DeleteAsync<PartRaw>(id.ToString()).ConfigureAwait(false);
	}

	public async Task RemoveAll()
	{
		// Both deletes start at once and neither waits for the other. If either fails, awaiting
		// WhenAll throws after both have finished.
		await Task.WhenAll(
				_sqliteCache.DeleteAllAsync<PartMetadataRaw>(),
				_sqliteCache.DeleteAllAsync<PartRaw>())
			.ConfigureAwait(false);
	}
	
	/// <summary>
	/// Receives the single column of the distinct query, so its property name matches that column.
	/// </summary>
	private class ManufacturerResult
	{
		public string? Manufacturer { get; set; }
	}
}

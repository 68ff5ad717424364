/*
 * Keeps the planning settings as one row in the shared SQLite cache, plus its metadata, and builds
 * IPlanningSettings from that row on read.
 */
using System;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Settings;
using Velvivio.Model.Settings.Raw;

namespace Velvivio.DataSource.Cache.Settings;

public class PlanningSettingsCache : IPlanningSettingsCache
{
	private readonly ISQLiteCache _sqliteCache;

	public PlanningSettingsCache(ISQLiteCache sqliteCache)
	{
		_sqliteCache = sqliteCache;
	}

	public async Task Insert(
		PlanningSettingsDetailRaw settings)
	{
		await _sqliteCache.InsertOrReplaceAsync(settings).ConfigureAwait(false);
	}

	public async Task<IPlanningSettings?> Get(
		Func<PlanningSettingsDetailRaw, IPlanningSettings> builder)
	{
		// Looks the row up under a fixed key, so only a row stored under that key is found. Null
		// means none exists, and then the builder isn't called.
		var raw = await _sqliteCache.FindAsync<PlanningSettingsDetailRaw>("PLANNING_SETTINGS").ConfigureAwait(false);

		return raw == null ? null : builder(raw);
	}

	public async Task InsertMetadata(PlanningSettingsMetadataRaw metadata)
	{
		await _sqliteCache.InsertOrReplaceAsync(metadata).ConfigureAwait(false);
	}

	public async Task RemoveAll()
	{
		// Both deletes run at the same time, and a failure in either surfaces when the combined
		// task is awaited.
		await Task.WhenAll(
				_sqliteCache.DeleteAllAsync<PlanningSettingsMetadataRaw>(),
				_sqliteCache.DeleteAllAsync<PlanningSettingsDetailRaw>())
			.ConfigureAwait(false);
	}
}

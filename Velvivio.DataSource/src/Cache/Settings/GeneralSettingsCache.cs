/*
 * Keeps the general settings as one row in the shared SQLite cache, plus its metadata, and builds
 * IGeneralSettings from that row on read.
 */
using System;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Settings;
using Velvivio.Model.Settings.Raw;

namespace Velvivio.DataSource.Cache.Settings;

public class GeneralSettingsCache : IGeneralSettingsCache
{
	private readonly ISQLiteCache _sqliteCache;

	public GeneralSettingsCache(ISQLiteCache sqliteCache)
	{
		_sqliteCache = sqliteCache;
	}

	public async Task Insert(GeneralSettingsDetailRaw settings)
	{
		await _sqliteCache.InsertOrReplaceAsync(settings).ConfigureAwait(false);
	}

	public async Task<IGeneralSettings?> Get(
		Func<GeneralSettingsDetailRaw, IGeneralSettings> builder)
	{
		// Looks the row up under a fixed key, so only a row stored under that key is found. Null
		// means none exists, and then the builder isn't called.
		var raw = await _sqliteCache.FindAsync<GeneralSettingsDetailRaw>("GENERAL_SETTINGS").ConfigureAwait(false);

		return raw == null ? null : builder(raw);
	}

	public async Task InsertMetadata(GeneralSettingsMetadataRaw metadata)
	{
		await _sqliteCache.InsertOrReplaceAsync(metadata).ConfigureAwait(false);
	}

	public async Task RemoveAll()
	{
		// Both deletes run at the same time, and a failure in either surfaces when the combined
		// task is awaited.
		await Task.WhenAll(
				_sqliteCache.DeleteAllAsync<GeneralSettingsMetadataRaw>(),
				_sqliteCache.DeleteAllAsync<GeneralSettingsDetailRaw>())
			.ConfigureAwait(false);
	}
}

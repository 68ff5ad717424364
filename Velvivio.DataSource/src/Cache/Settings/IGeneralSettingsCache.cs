/*
 * Declares a cache for general settings: Insert stores a raw detail record and Get returns it as a
 * model through a builder.
 */
using System;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Settings;
using Velvivio.Model.Settings.Raw;

namespace Velvivio.DataSource.Cache.Settings
{
    public interface IGeneralSettingsCache : IManageCache<GeneralSettingsMetadataRaw>, IRemoveCache, IMetadataCache<GeneralSettingsMetadataRaw>
    {
        Task Insert(GeneralSettingsDetailRaw settings);

        Task<IGeneralSettings> Get(Func<GeneralSettingsDetailRaw, IGeneralSettings> builder);
    }
}

/*
 * Declares a cache for planning settings shaped like the general settings cache: a raw detail
 * record goes in and a built model comes out.
 */
using System;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Settings;
using Velvivio.Model.Settings.Raw;

namespace Velvivio.DataSource.Cache.Settings
{
    public interface IPlanningSettingsCache : IManageCache<PlanningSettingsMetadataRaw>, IRemoveCache, IMetadataCache<PlanningSettingsMetadataRaw>
    {
        Task Insert(PlanningSettingsDetailRaw settings);

        Task<IPlanningSettings> Get(Func<PlanningSettingsDetailRaw,IPlanningSettings> builder);
    }
}

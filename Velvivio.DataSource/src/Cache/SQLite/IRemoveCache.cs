using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.SQLite
{
    /// <summary>
    /// Interface for cache services that can be cleared
    /// </summary>
    public interface IRemoveCache
    {
        /// <summary>
        /// Remove all cached elements
        /// </summary>
        Task RemoveAll();
    }
}

/*
 * A bool check for a new environment and a refresh of the metadata cache.
 */
using System.Threading.Tasks;

namespace Velvivio.Service.Cache.Metadata
{
	public interface IMetadataCacheService
	{
		Task<bool> IsNewEnvironment();
		Task UpdateMetadataCache();
	}
}

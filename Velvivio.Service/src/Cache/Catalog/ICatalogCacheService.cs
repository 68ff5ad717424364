/*
 * Gives the catalog cache its own type; every member comes from ICacheService.
 */
namespace Velvivio.Service.Cache.Catalog
{
	public interface ICatalogCacheService : ICacheService
	{
	}
}

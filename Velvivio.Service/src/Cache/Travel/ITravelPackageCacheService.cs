/*
 * Gives the travel package cache its own type; every member comes from ICacheService.
 */
namespace Velvivio.Service.Cache.Travel
{
	public interface ITravelPackageCacheService : ICacheService
	{
	}
}

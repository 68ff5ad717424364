/*
 * Gives the travel options cache its own type; every member comes from ICacheService.
 */
namespace Velvivio.Service.Cache.Travel
{
	public interface ITravelOptionsCacheService : ICacheService
	{
	}
}

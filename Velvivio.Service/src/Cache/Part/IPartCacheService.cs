/*
 * Gives the part cache its own type; every member comes from ICacheService.
 */
namespace Velvivio.Service.Cache.Part
{
	public interface IPartCacheService : ICacheService
	{
	}
}

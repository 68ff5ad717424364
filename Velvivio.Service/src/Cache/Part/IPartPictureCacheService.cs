/*
 * Gives the part picture cache its own type, adding nothing to ICacheService.
 */
namespace Velvivio.Service.Cache.Part
{
	public interface IPartPictureCacheService : ICacheService
	{
	}
}

/*
 * Gives the part category picture cache its own type, adding nothing to ICacheService.
 */
namespace Velvivio.Service.Cache.PartCategory
{
	public interface IPartCategoryPictureCacheService : ICacheService
	{
	}
}

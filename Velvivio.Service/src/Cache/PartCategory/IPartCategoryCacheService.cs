/*
 * Gives the part category cache its own type; every member comes from ICacheService.
 */
namespace Velvivio.Service.Cache.PartCategory
{
	public interface IPartCategoryCacheService : ICacheService
	{
	}
}

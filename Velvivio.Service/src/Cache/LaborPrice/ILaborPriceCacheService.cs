/*
 * Gives the labor price cache its own type; every member comes from ICacheService.
 */
namespace Velvivio.Service.Cache.LaborPrice
{
	public interface ILaborPriceCacheService : ICacheService
	{
	}
}

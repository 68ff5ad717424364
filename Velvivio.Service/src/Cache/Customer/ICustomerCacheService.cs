/*
 * Gives the customer cache its own type; every member comes from ICacheService.
 */
namespace Velvivio.Service.Cache.Customer
{
	public interface ICustomerCacheService : ICacheService
	{
	}
}

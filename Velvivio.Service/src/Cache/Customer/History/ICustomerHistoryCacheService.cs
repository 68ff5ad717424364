/*
 * Gives the customer history cache its own type; every member comes from ICacheService.
 */
namespace Velvivio.Service.Cache.Customer.History
{
	public interface ICustomerHistoryCacheService : ICacheService
	{
	}
}

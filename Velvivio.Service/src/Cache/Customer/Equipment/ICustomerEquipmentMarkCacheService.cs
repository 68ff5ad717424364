/*
 * Gives the customer equipment mark cache its own type, adding nothing to ICacheService.
 */
namespace Velvivio.Service.Cache.Customer.Equipment
{
	public interface ICustomerEquipmentMarkCacheService : ICacheService
	{
	}
}

/*
 * Gives the customer equipment cache its own type, adding nothing to ICacheService.
 */
namespace Velvivio.Service.Cache.Customer.Equipment
{
	public interface ICustomerEquipmentCacheService : ICacheService
	{
	}
}

/*
 * Gives the customer equipment type cache its own type, adding nothing to ICacheService.
 */
namespace Velvivio.Service.Cache.Customer.Equipment
{
	public interface ICustomerEquipmentTypeCacheService : ICacheService
	{
	}
}

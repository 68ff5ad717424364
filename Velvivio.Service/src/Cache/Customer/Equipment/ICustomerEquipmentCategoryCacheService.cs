/*
 * Gives the customer equipment category cache its own type, adding nothing to ICacheService.
 */
namespace Velvivio.Service.Cache.Customer.Equipment
{
	public interface ICustomerEquipmentCategoryCacheService : ICacheService
	{
	}
}

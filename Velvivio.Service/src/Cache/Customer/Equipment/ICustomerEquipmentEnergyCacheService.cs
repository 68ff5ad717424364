/*
 * Gives the customer equipment energy cache its own type, adding nothing to ICacheService.
 */
namespace Velvivio.Service.Cache.Customer.Equipment
{
	public interface ICustomerEquipmentEnergyCacheService : ICacheService
	{
	}
}

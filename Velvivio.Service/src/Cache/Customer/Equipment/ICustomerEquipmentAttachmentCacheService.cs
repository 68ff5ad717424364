/*
 * Gives the customer equipment attachment cache its own type, adding nothing to ICacheService.
 */
namespace Velvivio.Service.Cache.Customer.Equipment
{
	public interface ICustomerEquipmentAttachmentCacheService : ICacheService
	{
	}
}

/*
 * Gives the service delivery cache its own type; every member comes from ICacheService.
 */
namespace Velvivio.Service.Cache.ServiceDelivery
{
	public interface IServiceDeliveryCacheService : ICacheService
	{
	}
}

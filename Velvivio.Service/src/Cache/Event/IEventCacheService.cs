/*
 * Gives the event cache its own type; every member comes from ICacheService.
 */
namespace Velvivio.Service.Cache.Event
{
	public interface IEventCacheService : ICacheService
	{
	}
}

/*
 * Gives the event type cache its own type; every member comes from ICacheService.
 */
namespace Velvivio.Service.Cache.EventType
{
	public interface IEventTypeCacheService : ICacheService
	{
	}
}

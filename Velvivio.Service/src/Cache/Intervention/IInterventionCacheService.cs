/*
 * Gives the intervention cache its own type; every member comes from ICacheService.
 */
namespace Velvivio.Service.Cache.Intervention
{
	public interface IInterventionCacheService : ICacheService
	{
	}
}

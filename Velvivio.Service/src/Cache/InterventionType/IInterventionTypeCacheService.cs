/*
 * Gives the intervention type cache its own type; every member comes from ICacheService.
 */
namespace Velvivio.Service.Cache.InterventionType
{
	public interface IInterventionTypeCacheService : ICacheService
	{
	}
}

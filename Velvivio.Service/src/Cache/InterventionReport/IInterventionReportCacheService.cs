/*
 * Gives the intervention report cache its own type; every member comes from ICacheService.
 */
namespace Velvivio.Service.Cache.InterventionReport
{
	public interface IInterventionReportCacheService : ICacheService
	{
	}
}

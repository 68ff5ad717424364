/*
 * Gives the intervention report item cache its own type, adding nothing to ICacheService.
 */
namespace Velvivio.Service.Cache.InterventionReport
{
	public interface IInterventionReportItemCacheService : ICacheService
	{
	}
}

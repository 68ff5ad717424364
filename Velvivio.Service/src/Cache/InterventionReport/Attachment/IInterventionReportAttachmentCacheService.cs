/*
 * Gives the intervention report attachment cache its own type, adding nothing to ICacheService.
 */
namespace Velvivio.Service.Cache.InterventionReport.Attachment
{
	public interface IInterventionReportAttachmentCacheService : ICacheService
	{
	}
}

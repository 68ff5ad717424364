/*
 * Gives the intervention attachment cache its own type, adding nothing to ICacheService.
 */
namespace Velvivio.Service.Cache.Intervention.Attachment
{
	public interface IInterventionAttachmentCacheService : ICacheService
	{
	}
}

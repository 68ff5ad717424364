/*
 * Gives the invoice attachment cache its own type, adding nothing to ICacheService.
 */
namespace Velvivio.Service.Cache.Invoice.Attachment
{
	public interface IInvoiceAttachmentCacheService : ICacheService
	{
	}
}

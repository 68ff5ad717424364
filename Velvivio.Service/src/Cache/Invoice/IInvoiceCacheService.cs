/*
 * Gives the invoice cache its own type; every member comes from ICacheService.
 */
namespace Velvivio.Service.Cache.Invoice
{
	public interface IInvoiceCacheService : ICacheService
	{
	}
}

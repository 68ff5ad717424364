/*
 * Gives the invoice item cache its own type; every member comes from ICacheService.
 */
namespace Velvivio.Service.Cache.Invoice
{
	public interface IInvoiceItemCacheService : ICacheService
	{
	}
}

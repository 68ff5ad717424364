/*
 * A store of IHttpRequest items. Callers can execute all of them, test whether it is empty, list
 * them, read or remove the first, clear it, and check for a given invoice or intervention report
 * id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Toolkit;

namespace Velvivio.Service.Cache.Network
{
	public interface INetworkRequestCacheService
	{
		Task TryExecuteAll();
		Task<bool> IsEmpty();
		Task RemoveAll();
		Task<List<IHttpRequest>> GetAll();
		Task<IRight<IHttpRequest>> GetFirst();
		Task<IRight<IHttpRequest>> RemoveFirst();

		Task<bool> IsInvoiceExist(Guid invoiceId);
		Task<bool> IsInterventionReportExist(Guid interventionReportId);
	}
}

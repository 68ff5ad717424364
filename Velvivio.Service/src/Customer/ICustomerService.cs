/*
 * Customer lookup, paged search, an existence check, creation and updates. Search takes skip and
 * take counts plus a CancellationTokenSource. It returns a string, an int and the list of results
 * together.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Velvivio.Model.Customer;
using Velvivio.Toolkit;

namespace Velvivio.Service.Customer
{
	public interface ICustomerService
	{
		Task<IEither<string, ICustomerInfo>> Get(Guid customerId);
		Task<Tuple<string, int, List<ICustomerInfo>>> Search(string search, int skipCount, int takeCount, CancellationTokenSource cancellationTokenSource);

		Task<bool> IsExist(ICustomerInfo customerInfo);

		Task<bool> New(ICustomerInfo customerInfo);
		Task<bool> Update(ICustomerInfo customerInfo);
		Task<bool> UpdateInterventionPlaceLocation(ICustomerInfo customerInfo);
	}
}

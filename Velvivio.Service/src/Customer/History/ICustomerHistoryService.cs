/*
 * Customer history reads filtered by authorized actions. The root query is paged by skip and take
 * counts and returns an int alongside its list. The children query looks up items by item id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Customer.History;
using Velvivio.Model.User.AuthorizedAction;

namespace Velvivio.Service.Customer.History
{
	public interface ICustomerHistoryService
	{
		Task<Tuple<int, IList<ICustomerHistory>>> SelectRoot(Guid clientId, IList<UserAuthorizedActionEnum> authorizedActions, int skipCount, int takeCount);
		Task<IList<ICustomerHistory>> SelectChildren(Guid itemId, IList<UserAuthorizedActionEnum> authorizedActions);
	}
}

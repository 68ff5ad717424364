/*
 * Reads customer history entries from a cache as a two-level tree: root entries for one client,
 * and child entries attached to a root. Root entries are those with no link id; children are found
 * by their link id equal to the parent entry id. Both queries order by date and convert each raw
 * row through one builder, which copies the caller's authorized actions into every entry.
 */
using Velvivio.DataSource.Cache.Customer.History;
using Velvivio.Model.Customer.History;
using Velvivio.Model.Customer.History;
using Velvivio.Model.Customer.Raw;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Toolkit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Velvivio.Model.Customer.History.Type;

namespace Velvivio.Service.Customer.History
{
    /// <inheritdoc cref="ICustomerHistoryService" />
    public class CustomerHistoryService : ICustomerHistoryService
    {
        private readonly ICustomerHistoryCache _customerHistoryCache;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="customerHistoryCache">Cache to use to retrieve customer history items.</param>
        public CustomerHistoryService(ICustomerHistoryCache customerHistoryCache)
        {
            _customerHistoryCache = customerHistoryCache;
        }

        #region ICustomerHistoryService implementation

        /// <inheritdoc />
        public async Task<Tuple<int,IList<ICustomerHistory>>> SelectRoot(Guid clientId, IList<UserAuthorizedActionEnum> authorizedActions, int skipCount, int takeCount)
        {
            // Monitored client Id filter, use the ToString() to apply a cache filter.
            string sClientId = clientId.ToString();

            // The client id is compared as a string because the raw rows store ids as text; root
            // entries are those whose LinkId is null, ordered by Date and paged with skipCount and
            // takeCount.
            return await _customerHistoryCache
                .SelectRoot(
                    e => e.ClientId == sClientId && e.LinkId == null, 
                    e => e.Date, 
                    skipCount,
                    takeCount,
                    e => BuildCustomerHistory(authorizedActions, e))
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <inheritdoc />
        public async Task<IList<ICustomerHistory>> SelectChildren(Guid itemId, IList<UserAuthorizedActionEnum> authorizedActions)
        {
            string sItemId = itemId.ToString();

            // Children are matched by LinkId equal to the parent entry id and ordered by Date,
            // with no paging, so all children of one entry are returned together.
            return await _customerHistoryCache
                .SelectChildren(e => e.LinkId == sItemId, e => e.Date, 
                    e => BuildCustomerHistory(authorizedActions, e))
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        #endregion ICustomerHistoryService implementation

        #region Helpers

        private ICustomerHistory BuildCustomerHistory(IList<UserAuthorizedActionEnum> authorizedActions, CustomerHistoryRaw customerHistory)
        {
            // Id, ClientId and ItemId use Guid.Parse and throw a FormatException when malformed,
            // while the optional ids below use TryParse and become null when missing or invalid.
            var id = Guid.Parse(customerHistory.Id);
            var clientId = Guid.Parse(customerHistory.ClientId);
            CustomerHistoryTypeEnum type = CustomerHistoryTypeHelper.ToEnum(customerHistory.Type);
            var title = customerHistory.Title.TryTrim();
            var repairmanName = customerHistory.RepairmanName.TryTrim();
            var description = customerHistory.Description.TryTrim();
            var itemId = Guid.Parse(customerHistory.ItemId);
            Guid? linkId = Guid.TryParse(customerHistory.LinkId, out Guid parsed) ? parsed : (Guid?)null;
            Guid? clientLinkId = Guid.TryParse(customerHistory.ClientLinkId, out Guid cLinkIdParsed) ? cLinkIdParsed : (Guid?)null;
            var clientLinkDetails = customerHistory.ClientLinkDetails.TryTrim();
            Guid? invoiceId = Guid.TryParse(customerHistory.InvoiceId, out Guid invoiceIdParsed) ? invoiceIdParsed : (Guid?)null;
            Guid? interventionReportId = Guid.TryParse(customerHistory.InterventionReportId, out Guid irIdParsed) ? irIdParsed : (Guid?)null;
            // Only the DateTime part of the stored date is kept, and a missing reopen date stays
            // null through the null-conditional access.
            var date = customerHistory.Date.DateTime;
            DateTime? reopenDate = customerHistory.ReopenDate?.DateTime;

            // The same authorizedActions list is handed to every entry built from one query.
            return new CustomerHistory(id, clientId, date, authorizedActions, type, title, repairmanName, customerHistory.DisplayId, 
                customerHistory.Status, description, itemId, linkId, clientLinkId, clientLinkDetails, invoiceId, interventionReportId,
                customerHistory.ElapsedTime, customerHistory.Amount, reopenDate);
        }

        #endregion Helpers
    }
}

/*
 * One entry in a customer's history, with its kind given by Type. It carries the user actions
 * allowed on it, display text and optional links to an invoice, an intervention report or another
 * item. Children is settable, so entries can nest.
 */
using System;
using System.Collections.Generic;

using Velvivio.Model.Customer.History.Type;
using Velvivio.Model.User.AuthorizedAction;

namespace Velvivio.Model.Customer.History
{
    public interface ICustomerHistory
    {
        Guid Id { get; }

        Guid ClientId { get; }

        DateTime Date { get; }
        
        IList<UserAuthorizedActionEnum> AuthorizedActions { get; }

        CustomerHistoryTypeEnum Type { get; }

        string Title { get; }

        string RepairmanName { get; }

        string Status { get; }

        string DisplayId { get; }

        string Description { get; }

        Guid ItemId { get; }

        Guid? LinkId { get; }

        Guid? ClientLinkId { get; }
        
        string ClientLinkDetails { get; }

        Guid? InvoiceId { get; }

        Guid? InterventionReportId { get; }

        double? ElapsedTime { get; }

        float? Amount { get; }

        DateTime? ReopenDate { get; }

        /// <summary>
        /// Each child is itself an ICustomerHistory, so walking Children means recursing, and
        /// nothing here limits the depth.
        /// </summary>
        IList<ICustomerHistory> Children { get; set; }
    }
}

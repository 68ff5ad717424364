/*
 * An immutable entry in a customer's history. It records what kind of item it is, links to related
 * records through optional ids, and lists the actions the user is allowed to take on it. Every
 * value is fixed by the constructor except Children, which can be set afterwards so that entries
 * can be nested into a tree.
 */
using System;
using System.Collections.Generic;
using Velvivio.Model.Customer.History.Type;
using Velvivio.Model.User.AuthorizedAction;

namespace Velvivio.Model.Customer.History
{
    public class CustomerHistory : ICustomerHistory
    {
        /// <summary>
        /// No argument is checked, and every nullable parameter accepts null.
        /// </summary>
        public CustomerHistory(Guid id,
                               Guid clientId,
                               DateTime date,
                               IList<UserAuthorizedActionEnum> authorizedActions,
                               CustomerHistoryTypeEnum type,
                               string title,
                               string repairmanName,
                               string displayId,
                               string status,
                               string description,
                               Guid itemId,
                               Guid? linkId,
                               Guid? clientLinkId,
                               string clientLinkDetails,
                               Guid? invoiceId,
                               Guid? interventionReportId,
                               double? elapsedTime,
                               float? amount,
                               DateTime? reopenDate)
        {
            Id = id;
            ClientId = clientId;
            Date = date;
            AuthorizedActions = authorizedActions;
            Type = type;
            Title = title;
            RepairmanName = repairmanName;
            Status = status;
            DisplayId = displayId;
            Description = description;
            ItemId = itemId;
            LinkId = linkId;
            ClientLinkId = clientLinkId;
            ClientLinkDetails = clientLinkDetails;
            InvoiceId = invoiceId;
            InterventionReportId = interventionReportId;
            ElapsedTime = elapsedTime;
            Amount = amount;
            ReopenDate = reopenDate;
        }

        public Guid Id { get; }

        public Guid ClientId { get; }

        public DateTime Date { get; }

        /// <summary>
        /// The constructor stores the reference it is given, so later changes the caller makes to
        /// that list show up here.
        /// </summary>
        public IList<UserAuthorizedActionEnum> AuthorizedActions { get; }

        public CustomerHistoryTypeEnum Type { get; }

        public string Title { get; }

        public string RepairmanName { get; }

        public string Status { get; }

        public string DisplayId { get; }

        public string Description { get; }

        /// <summary>
        /// ItemId is required, while every other link id here can be null.
        /// </summary>
        public Guid ItemId { get; }

        public Guid? LinkId { get; }

        public Guid? ClientLinkId { get; }

        public string ClientLinkDetails { get; }

        public Guid? InvoiceId { get; }

        public Guid? InterventionReportId { get; }

        public double? ElapsedTime { get; }

        public float? Amount { get; }

        public DateTime? ReopenDate { get; }
        /// <summary>
        /// The constructor never sets Children, so it stays null until it is assigned, and readers
        /// must allow for that.
        /// </summary>
        public IList<ICustomerHistory> Children { get; set; }
    }
}

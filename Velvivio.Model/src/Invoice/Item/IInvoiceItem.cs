/*
 * Contract for one invoice line. Unlike a report line, it adds unit price and tax rate and has no
 * date.
 */
using System;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Model.UserSummary;
using Velvivio.Model.Validator;

namespace Velvivio.Model.Invoice.Item
{
    public interface IInvoiceItem
    {
        Guid Id { get; }
        Guid InvoiceId { get; }
        int LineNumber { get; set; }
        /// <summary>
        /// Type has no setter, but IInvoiceItemType's own members are settable.
        /// </summary>
        IInvoiceItemType Type { get; }
        string Designation { get; set; }
        float Quantity { get; set; }
        float UnitPrice { get; set; }
        float TaxRate { get; set; }
        IUserSummary Creator { get; set; }
        IUserSummary Modifier { get; set; }
        IValidatorSummary Validator { get; set; }

        string ToJson(bool isCreate);
        Item.Raw.InvoiceItemRaw ToRaw();
    }
}

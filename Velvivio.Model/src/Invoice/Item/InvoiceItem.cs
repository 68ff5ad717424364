/*
 * Holds one invoice line in memory and converts it to two outward forms: ToJson hands it to
 * InvoiceItemUpsertJson to build the request payload, and ToRaw flattens it into an InvoiceItemRaw
 * row for SQLite. Id and InvoiceId are fixed at construction, and every other field can be changed
 * before either conversion. Both conversions read Type, so it must be set by then.
 */
using Velvivio.Model.Invoice.Item.Json;
using Velvivio.Model.Invoice.Item.Raw;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Model.UserSummary;
using Velvivio.Model.Validator;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.Invoice.Item
{
    public class InvoiceItem: IInvoiceItem
    {
        /// <summary>
        /// Starts a blank line for the given invoice with a fresh Guid id, line number 0 and an
        /// Unknown type. Designation is empty, quantity, price and tax rate are zero, and the
        /// caller's user and validator summaries are kept as passed.
        /// </summary>
        public InvoiceItem(
            Guid invoiceId,
            IUserSummary creator,
            IUserSummary modifier,
            IValidatorSummary validator
        ) : this(Guid.NewGuid(), invoiceId, 0, new InvoiceItemType(InvoiceItemTypeEnum.Unknown, Guid.Empty), string.Empty, 0, 0, 0, creator, modifier, validator)
        {
        }

        /// <summary>
        /// Copies every argument into its property without checking any of them. The Type argument
        /// must be the concrete InvoiceItemType, while the property accepts any IInvoiceItemType.
        /// </summary>
        public InvoiceItem(
            Guid id,
            Guid invoiceId,
            int lineNumber,
            InvoiceItemType type,
            string designation,
            float quantity,
            float unitPrice,
            float taxRate,
            IUserSummary          creator,
            IUserSummary          modifier,
            IValidatorSummary     validator
        )
        {
            Id             = id;
            InvoiceId      = invoiceId;
            LineNumber     = lineNumber;
            Type           = type;
            TaxRate        = taxRate;
            Designation    = designation;
            Quantity       = quantity;
            UnitPrice      = unitPrice;
            Creator        = creator;
            Modifier       = modifier;
            Validator      = validator;
        }

        public Guid               Id             { get; }
        public Guid               InvoiceId      { get; }

        public int                LineNumber     { get; set; }

        public IInvoiceItemType   Type           { get; set; }

        public string             Designation    { get; set; }

        public float              Quantity       { get; set; }

        public float              UnitPrice      { get; set; }

        public float              TaxRate        { get; set; }

        public IUserSummary       Creator        { get; set; }
        public IUserSummary       Modifier       { get; set; }
        public IValidatorSummary  Validator      { get; set; }

        /// <summary>
        /// isCreate only decides whether the validator summary is sent: with false it is left out
        /// even when Validator is set. InvoiceId is not part of that payload.
        /// </summary>
        public string ToJson(bool isCreate)
        {
            return InvoiceItemUpsertJson.ToJson(this, isCreate);
        }

        public InvoiceItemRaw ToRaw()
        {
            // The type text comes from AsString, so an Unknown type is stored as an empty string,
            // and a missing associated id is also stored as an empty string rather than null. The
            // three summaries are kept as JSON text of their raw forms and stay null when absent.
            return new InvoiceItemRaw
            {
                Id             = Id.ToString(),
                InvoiceId      = InvoiceId.ToString(),
                LineNumber     = LineNumber,
                ItemType       = Type.ItemType.AsString(),
                ItemTypeAssocId = Type.ItemTypeAssocId.HasValue ? Type.ItemTypeAssocId.ToString() : string.Empty,
                TaxRate        = TaxRate,
                Designation    = Designation,
                Quantity       = Quantity,
                UnitPrice      = UnitPrice,
                Creator        = Creator == null ? null : JsonConvert.SerializeObject(Creator.ToRaw()),
                Modifier       = Modifier == null ? null : JsonConvert.SerializeObject(Modifier.ToRaw()),
                Validator      = Validator == null ? null : JsonConvert.SerializeObject(Validator.ToRaw()),
            };
        }
    }
}

/*
 * Defines JSON shapes for invoice-level exchanges: a conflict payload that carries an invoice with
 * its attachments and lines, and small bodies for creating an invoice for an intervention and for
 * changing status or payment method. It also defines a response that bundles a raw invoice with
 * attachments, lines and a validation flag. Conflict lines and attachments become SQLite rows
 * through ToRaw, which takes the invoice id from the caller because those nested objects do not
 * carry one.
 */
using Velvivio.Model.Invoice.Attachment.Json;
using Velvivio.Model.Invoice.Attachment.Raw;
using Velvivio.Model.Invoice.Item.Json;
using Velvivio.Model.Invoice.Item.Raw;
using Velvivio.Model.Invoice.ItemType.Json;
using Velvivio.Model.Invoice.PaymentMethod;
using Velvivio.Model.Invoice.Raw;
using Velvivio.Model.Invoice.Status;
using Velvivio.Model.Invoice.Type;
using Velvivio.Model.Invoice.Type.Json;
using Velvivio.Model.UserSummary.Raw;
using Velvivio.Model.Validator.Raw;
using Velvivio.Toolkit.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Velvivio.Model.Invoice.Json
{
    /// <summary>
    /// Dates arrive as DateTimeOffset here, whereas the create body sends the creation date as
    /// preformatted text. Client and intervention ids are omitted on write when null.
    /// </summary>
    public class InvoiceConflictJson
    {
        [JsonProperty("invoice_id")]
        public string          Id               { get; set; }

        [JsonProperty("creation_date")]
        public DateTimeOffset CreationDate    { get; set; }

        [JsonProperty("client_id", NullValueHandling = NullValueHandling.Ignore)]
        public string          ClientId         { get; set; }

        [JsonProperty("intervention_id", NullValueHandling = NullValueHandling.Ignore)]
        public string          InterventionId   { get; set; }

        [JsonProperty("type")]
        public string          Type             { get; set; }

        [JsonProperty("status")]
        public string          Status           { get; set; }

        [JsonProperty("invoice_number")]
        public string          InvoiceNumber    { get; set; }

        [JsonProperty("comment")]
        public string          Comment          { get; set; }
        
        [JsonProperty("payment_method")]
        public string          PaymentMethod    { get; set; }

        [JsonProperty("archive_date")]
        public DateTimeOffset? ArchiveDate      { get; set; }

        [JsonProperty("reopen_date")]
        public DateTimeOffset? ReopenDate       { get; set; }

        [JsonProperty("attachments")]
        public IList<InvoiceAttachmentConflict> Attachments      { get; set; }

        [JsonProperty("items")]
        public IList<InvoiceItemConflict>       Items            { get; set; }
    }

    /// <summary>
    /// Its keys are camelCase, unlike the snake_case keys of the other shapes here, so changing a
    /// property attribute changes which server field it binds to.
    /// </summary>
    public class InvoiceAttachmentConflict
    {
        [JsonProperty("id")]
        public string Id                  { get; set; }

        [JsonProperty("fileExtension")]
        public string FileExtension       { get; set; }

        [JsonProperty("name")]
        public string Name                { get; set; }

        [JsonProperty("displayType")]
        public string DisplayType         { get; set; }

        [JsonProperty("isAddedInAppendix")]
        public bool   IsAddedInAppendix   { get; set; }

        /// <summary>
        /// invoiceId comes from the enclosing conflict payload; all other fields are copied as
        /// received.
        /// </summary>
        public InvoiceAttachmentRaw ToRaw(string invoiceId)
        {
            return new InvoiceAttachmentRaw
            {
                Id                 = Id,
                InvoiceId          = invoiceId,
                Name               = Name,
                FileExtension      = FileExtension,
                DisplayType        = DisplayType,
                IsAddedInAppendix  = IsAddedInAppendix,
            };
        }
    }

    /// <summary>
    /// Has the same fields as InvoiceItemJson, but the type is a nested object, as in the upsert
    /// body.
    /// </summary>
    public class InvoiceItemConflict
    {
        [JsonProperty("invoice_item_id")]
        public string                      Id            { get; set; }

        [JsonProperty("line_number")]
        public int                         LineNumber    { get; set; }

        [JsonProperty("type")]
        public InvoiceItemTypeJson         Type          { get; set; }

        [JsonProperty("designation")]
        public string                      Designation   { get; set; }

        [JsonProperty("quantity")]
        public float                       Quantity      { get; set; }

        [JsonProperty("unit_price")]
        public float                       UnitPrice     { get; set; }

        [JsonProperty("tax_rate")]
        public float                       TaxRate       { get; set; }

        [JsonProperty("creator", NullValueHandling = NullValueHandling.Ignore)]
        public UserSummaryRaw              Creator       { get; set; }

        [JsonProperty("modifier", NullValueHandling = NullValueHandling.Ignore)]
        public UserSummaryRaw              Modifier      { get; set; }

        [JsonProperty("validator", NullValueHandling = NullValueHandling.Ignore)]
        public ValidatorSummaryRaw         Validator     { get; set; }

        /// <summary>
        /// Flattens the nested type into the two string columns without mapping through
        /// InvoiceItemTypeHelper, so an empty associated id stays empty, and a null Type throws.
        /// Summaries are serialized again to JSON text, or left null.
        /// </summary>
        public InvoiceItemRaw ToRaw(string invoiceId)
        {
            return new InvoiceItemRaw
            {
                Id             = Id,
                InvoiceId      = invoiceId,
                LineNumber     = LineNumber,
                ItemType       = Type.ItemType,
                ItemTypeAssocId = Type.ItemTypeAssocId,
                Designation    = Designation,
                Quantity       = Quantity,
                UnitPrice      = UnitPrice,
                TaxRate        = TaxRate,
                Creator        = Creator != null ? JsonConvert.SerializeObject(Creator) : null,
                Modifier       = Modifier != null ? JsonConvert.SerializeObject(Modifier) : null,
                Validator      = Validator != null ? JsonConvert.SerializeObject(Validator) : null,
            };
        }
    }

    public class InvoiceForInterventionCreateJson
    {
        [JsonProperty("invoice_id")]
        public string                Id              { get; set; }

        [JsonProperty("creation_date")]
        public string                CreationDate    { get; set; }

        [JsonProperty("intervention_id")]
        public string                InterventionId  { get; set; }

        [JsonProperty("type")]
        public InvoiceTypeJson       Type            { get; set; }

        /// <summary>
        /// No null handling is set, so any null property is written as an explicit null. The
        /// creation date is formatted by ToZeroUtc and the type is wrapped in InvoiceTypeJson.
        /// </summary>
        public static string ToJson(IInvoiceForInterventionToCreate invoiceToCreate)
        {
            return JsonConvert.SerializeObject(new InvoiceForInterventionCreateJson
            {
                Id             = invoiceToCreate.Id.ToString(),
                CreationDate   = invoiceToCreate.CreationDate.ToZeroUtc(),
                InterventionId = invoiceToCreate.InterventionId.ToString(),
                Type           = new InvoiceTypeJson(invoiceToCreate.Type),
            });
        }
    }

    /// <summary>
    /// Wraps a status's AsString text under a single value key, the same shape
    /// InvoiceUpdatePaymentMethodJson uses for payment methods.
    /// </summary>
    public class InvoiceStatusJson
    {
        public InvoiceStatusJson(InvoiceStatusEnum status)
        {
            Value = status.AsString();
        }

        [JsonProperty("value")]
        public string Value { get; set; }

        public static string ToJson(InvoiceStatusEnum status)
        {
            return JsonConvert.SerializeObject(new InvoiceStatusJson(status));
        }
    }

    public class InvoiceUpdatePaymentMethodJson
    {
        [JsonProperty("value")]
        public string PaymentMethod { get; set; }

        /// <summary>
        /// Unlisted payment methods, including Unpaid, serialize as unpaid through AsString.
        /// </summary>
        public static string ToJson(InvoicePaymentMethodEnum paymentMethod)
        {
            return JsonConvert.SerializeObject(new InvoiceUpdatePaymentMethodJson
            {
                PaymentMethod = paymentMethod.AsString()
            });
        }
    }

    /// <summary>
    /// Uses InvoiceRaw directly as the invoice, relying on its JsonProperty names. Lines and
    /// attachments stay in their JSON shapes and need their own conversion to rows.
    /// </summary>
    public class InvoiceValidateAvailableJson
    {
        [JsonProperty("invoice")]
        public InvoiceRaw                                  Invoice            { get; set; }

        [JsonProperty("attachments")]
        public IList<InvoiceAttachmentJson>                Attachments        { get; set; }

        [JsonProperty("items")]
        public IList<InvoiceItemJson>                      Items              { get; set; }

        /// <summary>
        /// Read from the payload alongside the lists; nothing here derives it from the items.
        /// </summary>
        [JsonProperty("all_items_validated")]
        public bool                                        AllItemsValidated  { get; set; }
    }
}

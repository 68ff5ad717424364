/*
 * Holds a new invoice linked to an intervention, either built from caller values or rebuilt from
 * an InvoiceConflictJson, and turns it into an InvoiceRaw for storage. The four-argument
 * constructor chains to the full one with status ToCharge, payment method Unpaid, and an empty
 * invoice number and comment. FromConflict parses the JSON's string ids and codes back into Guids
 * and enums. ToRaw does the reverse, writing ids as strings and enums through their AsString
 * helpers.
 */
using Velvivio.Model.Invoice.Json;
using Velvivio.Model.Invoice.PaymentMethod;
using Velvivio.Model.Invoice.Raw;
using Velvivio.Model.Invoice.Status;
using Velvivio.Model.Invoice.Type;
using Velvivio.Toolkit.Extensions;
using System;

namespace Velvivio.Model.Invoice
{
	public class InvoiceForInterventionToCreate : IInvoiceForInterventionToCreate
	{
		public InvoiceForInterventionToCreate(Guid id, DateTime creationDate, Guid interventionId, InvoiceTypeEnum type)
			: this(id, creationDate, interventionId, type, InvoiceStatusEnum.ToCharge, string.Empty, string.Empty, InvoicePaymentMethodEnum.Unpaid)
		{
		}

		public InvoiceForInterventionToCreate(Guid id, DateTime creationDate, Guid interventionId, InvoiceTypeEnum type, InvoiceStatusEnum status, string invoiceNumber, string comment, InvoicePaymentMethodEnum paymentMethod)
		{
			Id = id;
			CreationDate = creationDate;
			InterventionId = interventionId;
			Type = type;
			Status = status;
			InvoiceNumber = invoiceNumber;
			Comment = comment;
			PaymentMethod = paymentMethod;
		}

		public Guid Id { get; }

		public DateTime CreationDate { get; }

		public Guid InterventionId { get; }

		public InvoiceTypeEnum Type { get; }

		public InvoiceStatusEnum Status { get; }

		public string InvoiceNumber { get; }

		public string Comment { get; }

		public InvoicePaymentMethodEnum PaymentMethod { get; }

		public InvoiceRaw ToRaw()
		{
			// CustomerId is always written empty because this type carries only an intervention
			// link, and ArchiveDate and ReopenDate are not assigned here.
			return new InvoiceRaw
			{
				Id = Id.ToString(),
				CreationDate = CreationDate.ToOffsetWithoutTimezone(),
				CustomerId = string.Empty,
				InterventionId = InterventionId.ToString(),
				Type = Type.AsString(),
				Status = Status.AsString(),
				InvoiceNumber = InvoiceNumber,
				Comment = Comment,
				PaymentMethod = PaymentMethod.AsString(),
			};
		}

		public static InvoiceForInterventionToCreate FromConflict(InvoiceConflictJson invoice)
		{
			// Guid.Parse throws on a null or malformed id, so a bad conflict payload fails here.
			// Unrecognised type or status strings do not throw; they map to Unknown.
			var id = System.Guid.Parse(invoice.Id);
			var interventionId = System.Guid.Parse(invoice.InterventionId);
			var type = InvoiceTypeHelper.ToEnum(invoice.Type);
			var status = InvoiceStatusHelper.ToEnum(invoice.Status);
			var paymentMethod = InvoicePaymentMethodHelper.ToEnum(invoice.PaymentMethod);

			return new InvoiceForInterventionToCreate(
				id,
				invoice.CreationDate.DateTime,
				interventionId,
				type,
				status,
				invoice.InvoiceNumber,
				invoice.Comment,
				paymentMethod);
		}
	}
}

/*
 * Represents a stored invoice that may belong to a customer, an intervention or neither. Status
 * and payment method are the only values that can change after construction. ToRaw flattens the
 * invoice into an InvoiceRaw, and Clone copies every field into a new instance, so UpdateStatus or
 * UpdatePaymentMethod on the copy leaves the original unchanged.
 */
using Velvivio.Model.Invoice.PaymentMethod;
using Velvivio.Model.Invoice.Raw;
using Velvivio.Model.Invoice.Status;
using Velvivio.Model.Invoice.Type;
using Velvivio.Toolkit.Extensions;
using System;

namespace Velvivio.Model.Invoice
{
	public class InvoiceModel : IInvoice
	{
		public InvoiceModel(Guid invoiceId, DateTime creationDate, Guid? customerId, Guid? interventionId, InvoiceTypeEnum type, InvoiceStatusEnum status, string invoiceNumber, string comment, InvoicePaymentMethodEnum paymentMethod, DateTime? archiveDate, DateTime? reopenDate)
		{
			Id = invoiceId;
			CreationDate = creationDate;
			CustomerId = customerId;
			InterventionId = interventionId;
			Type = type;
			Status = status;
			InvoiceNumber = invoiceNumber;
			Comment = comment;
			PaymentMethod = paymentMethod;
			ArchiveDate = archiveDate;
			ReopenDate = reopenDate;
		}

		public Guid Id { get; }

		public DateTime CreationDate { get; }

		public Guid? CustomerId { get; }

		public Guid? InterventionId { get; }

		public InvoiceTypeEnum Type { get; }

		public InvoiceStatusEnum Status { get; private set; }

		public string InvoiceNumber { get; }

		public string Comment { get; }

		public InvoicePaymentMethodEnum PaymentMethod { get; private set; }

		public DateTime? ArchiveDate { get; }

		public DateTime? ReopenDate { get; }

		/// <summary>
		/// No transition rule is checked, so any status, Unknown included, is accepted and replaces
		/// the current one in place.
		/// </summary>
		public void UpdateStatus(InvoiceStatusEnum status)
		{
			Status = status;
		}

		public void UpdatePaymentMethod(InvoicePaymentMethodEnum paymentMethod)
		{
			PaymentMethod = paymentMethod;
		}

		public InvoiceRaw ToRaw()
		{
			return new InvoiceRaw
			{
				Id = Id.ToString(),
				CreationDate = CreationDate.ToOffsetWithoutTimezone(),
				CustomerId = CustomerId?.ToString() ?? string.Empty,
				InterventionId = InterventionId?.ToString() ?? string.Empty,
				Type = Type.AsString(),
				Status = Status.AsString(),
				InvoiceNumber = InvoiceNumber,
				Comment = Comment,
				PaymentMethod = PaymentMethod.AsString(),
				ArchiveDate = ArchiveDate?.ToOffsetWithoutTimezone(),
				ReopenDate = ReopenDate?.ToOffsetWithoutTimezone(),
			};
		}

		public IInvoice Clone()
		{
			return new InvoiceModel(Id, CreationDate, CustomerId, InterventionId, Type, Status, InvoiceNumber, Comment, PaymentMethod, ArchiveDate, ReopenDate);
		}
	}
}

/*
 * Maps invoice statuses to and from their lowercase stored strings. The shared constants keep both
 * directions in step.
 */
namespace Velvivio.Model.Invoice.Status
{
    public static class InvoiceStatusHelper
	{
		private const string ToCharge = "tocharge";
		private const string InProgress = "inprogress";
		private const string ToSend = "tosend";
		private const string WaitingForPayment = "waitingforpayment";
		private const string Paid = "paid";
		private const string Archived = "archived";

		/// <summary>
		/// Any value outside the six named cases, such as Unknown, yields an empty string. For
		/// example, AsString(ToEnum("bogus")) returns empty, not the original text.
		/// </summary>
		public static string AsString(this InvoiceStatusEnum status)
		{
			return status switch
			{
				InvoiceStatusEnum.ToCharge => ToCharge,
				InvoiceStatusEnum.InProgress => InProgress,
				InvoiceStatusEnum.ToSend => ToSend,
				InvoiceStatusEnum.WaitingForPayment => WaitingForPayment,
				InvoiceStatusEnum.Paid => Paid,
				InvoiceStatusEnum.Archived => Archived,
				_ => string.Empty,
			};
		}

		/// <summary>
		/// Matching is exact and case-sensitive: "Paid", "paid " and null all fall through to
		/// Unknown.
		/// </summary>
		public static InvoiceStatusEnum ToEnum(string status)
		{
			return status switch
			{
				ToCharge => InvoiceStatusEnum.ToCharge,
				InProgress => InvoiceStatusEnum.InProgress,
				ToSend => InvoiceStatusEnum.ToSend,
				WaitingForPayment => InvoiceStatusEnum.WaitingForPayment,
				Paid => InvoiceStatusEnum.Paid,
				Archived => InvoiceStatusEnum.Archived,
				_ => InvoiceStatusEnum.Unknown,
			};
		}
	}
}

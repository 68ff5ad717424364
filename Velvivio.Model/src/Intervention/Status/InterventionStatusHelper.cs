/*
 * Translates intervention statuses between the enum and lowercase text codes, and sorts them into
 * groups. AsString and ToEnum round-trip the eight known statuses. Any other enum value gives an
 * empty string, and any unmatched text gives Unknown. The groups overlap only in part: IsTodo and
 * IsWip each pick one active status, ToSchedule is active but is neither to-do nor work in
 * progress, and IsDone covers the other five.
 */
using Velvivio.Toolkit.Extensions;

namespace Velvivio.Model.Intervention.Status
{
	public static class InterventionStatusHelper
	{
		private const string ToSchedule = "toschedule";
		private const string Planned = "planned";
		private const string OnGoing = "ongoing";
		private const string WaitingForPayment = "waitingforpayment";
		private const string Paid = "paid";
		private const string Processed = "processed";
		private const string Cancelled = "cancelled";
		private const string PartialPaymentTransfered = "partialpaymenttransfered";

		/// <summary>
		/// Example: Unknown gives an empty string, and ToEnum maps that back to Unknown, so the
		/// round trip holds for every value.
		/// </summary>
		public static string AsString(this InterventionStatusEnum status)
		{
			switch (status)
			{
				case InterventionStatusEnum.ToSchedule: return ToSchedule;
				case InterventionStatusEnum.Planned: return Planned;
				case InterventionStatusEnum.OnGoing: return OnGoing;
				case InterventionStatusEnum.WaitingForPayment: return WaitingForPayment;
				case InterventionStatusEnum.Paid: return Paid;
				case InterventionStatusEnum.Processed: return Processed;
				case InterventionStatusEnum.Cancelled: return Cancelled;
				case InterventionStatusEnum.PartialPaymentTransfered: return PartialPaymentTransfered;
				default: return string.Empty;
			}
		}

		/// <summary>
		/// The match is exact and case-sensitive, so "Planned", " planned" and null all give
		/// Unknown.
		/// </summary>
		public static InterventionStatusEnum ToEnum(string status)
		{
			switch (status)
			{
				case ToSchedule: return InterventionStatusEnum.ToSchedule;
				case Planned: return InterventionStatusEnum.Planned;
				case OnGoing: return InterventionStatusEnum.OnGoing;
				case WaitingForPayment: return InterventionStatusEnum.WaitingForPayment;
				case Paid: return InterventionStatusEnum.Paid;
				case Processed: return InterventionStatusEnum.Processed;
				case Cancelled: return InterventionStatusEnum.Cancelled;
				case PartialPaymentTransfered: return InterventionStatusEnum.PartialPaymentTransfered;
				default: return InterventionStatusEnum.Unknown;
			}
		}

		/// <summary>
		/// Passes the three statuses that come before completion to the toolkit OneOf check.
		/// Cancelled and the payment states are not in the list.
		/// </summary>
		public static bool IsActive(this InterventionStatusEnum status)
			=> status.OneOf(
				InterventionStatusEnum.ToSchedule,
				InterventionStatusEnum.Planned,
				InterventionStatusEnum.OnGoing);

		public static bool IsTodo(this InterventionStatusEnum status)
			=> status == InterventionStatusEnum.Planned;

		public static bool IsWip(this InterventionStatusEnum status)
			=> status == InterventionStatusEnum.OnGoing;

		/// <summary>
		/// Cancelled counts as done, along with the payment, partial-payment and processed states; Unknown belongs
		/// to no group.
		/// </summary>
		public static bool IsDone(this InterventionStatusEnum status)
			=> (status == InterventionStatusEnum.WaitingForPayment ||
				status == InterventionStatusEnum.Paid ||
				status == InterventionStatusEnum.Processed ||
				status == InterventionStatusEnum.PartialPaymentTransfered ||
				status == InterventionStatusEnum.Cancelled);
	}
}

/*
 * Intervention states from ToSchedule to Processed, then Cancelled and PartialPaymentTransfered.
 * Zero is Unknown.
 */
namespace Velvivio.Model.Intervention.Status
{
    public enum InterventionStatusEnum
    {
        Unknown = 0,
        ToSchedule = 1,
        Planned = 2,
        OnGoing = 3,
        WaitingForPayment = 4,
        Paid = 5,
        Processed = 6,
        Cancelled = 7,
        PartialPaymentTransfered = 8
    }
}

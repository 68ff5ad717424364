/*
 * Invoice status values; ToCharge is first and so is the default, and Unknown comes last.
 */
using Velvivio.Toolkit.Attributes;
using Newtonsoft.Json;

namespace Velvivio.Model.Invoice.Status
{
    public enum InvoiceStatusEnum
    {
        ToCharge,
        InProgress,
        ToSend,
        WaitingForPayment,
        Paid,
        Archived,

        Unknown
    }
}

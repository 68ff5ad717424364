/*
 * Payment methods for an invoice; Check is first and so is the default value.
 */
namespace Velvivio.Model.Invoice.PaymentMethod
{
    public enum InvoicePaymentMethodEnum
    {
        Check,
        Cash,
        CreditCard,
        Transfer,
        Unpaid
    }
}

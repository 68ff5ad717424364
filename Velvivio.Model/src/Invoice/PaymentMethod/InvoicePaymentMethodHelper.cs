/*
 * Converts payment methods between the enum and their snake_case wire strings, with Unpaid as the
 * fallback in both directions.
 */
namespace Velvivio.Model.Invoice.PaymentMethod
{
    public static class InvoicePaymentMethodHelper
    {
        private const string Check = "check";
        private const string Cash = "cash";
        private const string CreditCard = "credit_card";
        private const string Transfer = "transfer";
        private const string Unpaid = "unpaid";

        /// <summary>
        /// Any value without its own case, including Unpaid itself, yields "unpaid".
        /// </summary>
        public static string AsString(this InvoicePaymentMethodEnum paymentMethod)
        {
            return paymentMethod switch
            {
                InvoicePaymentMethodEnum.Check => Check,
                InvoicePaymentMethodEnum.Cash => Cash,
                InvoicePaymentMethodEnum.CreditCard => CreditCard,
                InvoicePaymentMethodEnum.Transfer => Transfer,
                _ => Unpaid
            };
        }

        /// <summary>
        /// Unmatched input such as null, an empty string or "Cash" maps to Unpaid instead of
        /// failing, so an unrecognized server value reads as unpaid.
        /// </summary>
        public static InvoicePaymentMethodEnum ToEnum(string paymentMethod)
        {
            return paymentMethod switch
            {
                Check => InvoicePaymentMethodEnum.Check,
                Cash => InvoicePaymentMethodEnum.Cash,
                CreditCard => InvoicePaymentMethodEnum.CreditCard,
                Transfer => InvoicePaymentMethodEnum.Transfer,
                _ => InvoicePaymentMethodEnum.Unpaid
            };
        }
    }
}

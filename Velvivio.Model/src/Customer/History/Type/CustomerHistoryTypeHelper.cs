/*
 * Turns a history type string into CustomerHistoryTypeEnum with an exact switch over six known
 * strings. Any other input, including null, maps to Unknown.
 */
namespace Velvivio.Model.Customer.History.Type
{
    public static class CustomerHistoryTypeHelper
    {
        private const string Intervention = "intervention";

        private const string Invoice = "invoice";

        private const string Part = "part";

        private const string Comment = "comment";

        private const string ArchivedInterventionReport = "archived_intervention_report";

        private const string ArcvhiedInvoice = "archived_invoice";

        /// <summary>
        /// The match is ordinal and case-sensitive. "invoice" gives Invoice, but "Invoice" and
        /// "invoice " both give Unknown, and a null string also falls through to default.
        /// </summary>
        public static CustomerHistoryTypeEnum ToEnum(string type)
        {
            switch (type)
            {
                case Intervention:
                    return CustomerHistoryTypeEnum.Intervention;

                case Invoice:
                    return CustomerHistoryTypeEnum.Invoice;

                case Part:
                    return CustomerHistoryTypeEnum.Part;

                case Comment:
                    return CustomerHistoryTypeEnum.Comment;
                
                case ArchivedInterventionReport:
                    return CustomerHistoryTypeEnum.ArchivedInterventionReport;

                case ArcvhiedInvoice:
                    return CustomerHistoryTypeEnum.ArchivedInvoice;

                // Unknown strings never cause an exception, so callers need to check for Unknown
                // themselves.
                default:
                    return CustomerHistoryTypeEnum.Unknown;
            }
        }
    }
}

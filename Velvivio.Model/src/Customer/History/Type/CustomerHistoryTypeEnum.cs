/*
 * Kinds of customer history entry. Zero is Unknown, and archived reports and archived invoices
 * each have their own value.
 */
namespace Velvivio.Model.Customer.History.Type
{
    public enum CustomerHistoryTypeEnum
    {
        Unknown = 0,
        Intervention = 1,
        Invoice = 2,
        Part = 3,
        Comment = 4,
        ArchivedInterventionReport = 5,
        ArchivedInvoice = 6
    }
}

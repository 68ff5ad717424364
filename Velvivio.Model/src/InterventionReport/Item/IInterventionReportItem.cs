/*
 * Contract for one intervention report line: position, date, kind, text and quantity, plus who
 * created, modified and validated it. Id, report id and Type have no setter, though Type's own
 * members are settable.
 */
using System;
using Velvivio.Model.InterventionReport.ItemType;
using Velvivio.Model.UserSummary;
using Velvivio.Model.Validator;
using Item = Velvivio.Model.InterventionReport.Item;

namespace Velvivio.Model.InterventionReport.Item
{
    public interface IInterventionReportItem
    {
        Guid Id { get; }
        Guid InterventionReportId { get; }
        int LineNumber { get; set; }
        DateTime Date { get; set; }
        IInterventionReportItemType Type { get; }
        string Designation { get; set; }
        float Quantity { get; set; }
        IUserSummary Creator { get; set; }
        IUserSummary Modifier { get; set; }
        IValidatorSummary Validator { get; set; }

        string ToJson(bool isCreate);
        /// <summary>
        /// The Item alias points at this same namespace, so this names its Raw sub-namespace.
        /// </summary>
        Item.Raw.InterventionReportItemRaw ToRaw();
    }
}

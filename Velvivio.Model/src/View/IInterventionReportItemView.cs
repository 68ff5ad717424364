/*
 * Edits one report line and is set up asynchronously from the report id, item id, line kind and a
 * multi-repairmen flag.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.InterventionReport.ItemType;

namespace Velvivio.Model.View
{
    public interface IInterventionReportItemView : IView
    {
        Task Initialize(Guid interventionReportId, 
                        Guid interventionReportItemId, 
                        InterventionReportItemTypeEnum type, 
                        bool isMultiRepairmen);
    }
}

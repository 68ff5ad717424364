/*
 * Lists a report's lines and is set up from the report id and a Document.ViewSourceEnum.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.ServiceDelivery;

namespace Velvivio.Model.View
{
    public interface IInterventionReportItemsView : IView
    {
        Task Initialize(Guid interventionReportId, Document.ViewSourceEnum viewSource);
    }
}

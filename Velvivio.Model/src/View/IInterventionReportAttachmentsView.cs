/*
 * Lists a report's attachments and is set up asynchronously from the report id.
 */
using System;
using System.Threading.Tasks;

namespace Velvivio.Model.View
{
    public interface IInterventionReportAttachmentsView : IView
    {
        Task Initialize(Guid interventionReportId);
    }
}

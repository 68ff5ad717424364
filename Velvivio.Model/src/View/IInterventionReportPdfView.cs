/*
 * A PDF view for an intervention report, set up from its id.
 */
using System;

namespace Velvivio.Model.View
{
    public interface IInterventionReportPdfView : IView
    {
        CustomInitialization Initialization(Guid interventionReportId);
    }
}

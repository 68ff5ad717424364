/*
 * A report view set up from the report id and the ViewSourceEnum it was reached from.
 */
using System;
using Velvivio.Model.Document;

namespace Velvivio.Model.View
{
    public interface IInterventionReportView : IView
    {
        CustomInitialization Initialization(Guid interventionReportId, 
                                            ViewSourceEnum viewSource);
    }
}

/*
 * Attachment list for one report, loaded by report id, with read-only validated and
 * manage-attachments flags.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.InterventionReport.Attachment;

namespace Velvivio.ViewModel.InterventionReport.Attachment
{
    public interface IInterventionReportAttachmentsViewModel
    {
        Task Initialize(Guid interventionReportId);

        bool IsValidated { get; }

        bool CanManageAttachments { get; }
    }
}

/*
 * Declares name-confirmed, updated and deleted pairs for intervention report attachments, with the
 * Bind methods listed before their On counterparts. Its shape matches the invoice attachment
 * messaging interface member for member.
 */
using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.ViewModel.InterventionReport.Attachment;
using System;

namespace Velvivio.ViewModel.Messaging.InterventionReport.Attachment
{
    public interface IInterventionReportAttachmentMessagingService
    {
        /// <summary>
        /// The callback receives the validation view model and the confirmed name string, in the
        /// same order as OnAttachmentNameConfirmed's arguments.
        /// </summary>
        void BindAttachmentNameConfirmed(Action<IInterventionReportAttachmentValidationViewModel, string> callback);
        void BindAttachmentUpdated(Action<IInterventionReportAttachmentDetailsViewModel, IInterventionReportAttachmentInfo> callback);
        void BindAttachmentDeleted(Action<IInterventionReportAttachmentViewModel, IInterventionReportAttachmentInfo> callback);

        void OnAttachmentNameConfirmed(IInterventionReportAttachmentValidationViewModel sender, string attachmentName);
        void OnAttachmentUpdated(IInterventionReportAttachmentDetailsViewModel sender, IInterventionReportAttachmentInfo attachment);
        void OnAttachmentDeleted(IInterventionReportAttachmentViewModel sender, IInterventionReportAttachmentInfo attachment);
    }
}

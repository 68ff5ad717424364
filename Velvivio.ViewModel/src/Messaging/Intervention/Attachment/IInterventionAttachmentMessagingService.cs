/*
 * Declares updated, deleted and name-confirmed pairs for intervention attachments. Each Bind
 * method accepts an Action with the same sender and payload types, in the same order, as the On
 * method it pairs with.
 */
using Velvivio.Model.Intervention.Attachment;
using Velvivio.ViewModel.Intervention.Detail;
using System;

namespace Velvivio.ViewModel.Messaging.Intervention.Attachment
{
    public interface IInterventionAttachmentMessagingService
    {
        void OnAttachmentUpdated(IInterventionAttachmentDetailsViewModel sender, IInterventionAttachmentInfo attachment);
        void OnAttachmentDeleted(IInterventionAttachmentViewModel sender, IInterventionAttachmentInfo attachment);
        /// <summary>
        /// The name-confirmed pair carries the chosen name as a plain string rather than an
        /// attachment info.
        /// </summary>
        void OnAttachmentNameConfirmed(IInterventionAttachmentValidationViewModel sender, string attachmentName);

        void BindAttachmentUpdated(Action<IInterventionAttachmentDetailsViewModel, IInterventionAttachmentInfo> callback);
        void BindAttachmentDeleted(Action<IInterventionAttachmentViewModel, IInterventionAttachmentInfo> callback);
        void BindAttachmentNameConfirmed(Action<IInterventionAttachmentValidationViewModel, string> callback);
    }
}

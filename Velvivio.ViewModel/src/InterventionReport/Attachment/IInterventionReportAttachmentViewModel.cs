/*
 * Report attachment view model. DisplayAction takes the validated and manage-attachments flags as
 * arguments, matching the properties of the attachments list view model.
 */
using System.Threading.Tasks;
using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.ViewModel.Attachment;

namespace Velvivio.ViewModel.InterventionReport.Attachment
{
    public interface IInterventionReportAttachmentViewModel : IAttachmentViewModel
    {
        IInterventionReportAttachmentInfo Attachment { get; }

        Task DisplayAction(bool isValidated, bool canManageAttachments);
    }
}

/*
 * Code-behind for a popup listing an intervention's attachments, bound to the injected view model.
 * It writes a badge count into that view model and runs an attachment's own action when its list
 * row is tapped.
 */
using System;
using Velvivio.ViewModel.Intervention.Detail;
using Xamarin.Forms;

namespace Velvivio.View.Intervention.Detail
{
    public partial class InterventionDetailAttachmentsPopup
    {
        public InterventionDetailAttachmentsPopup(
            IInterventionDetailAttachmentsViewModel attachmentsViewModel
        )
        {
            InitializeComponent();
            ViewModel = attachmentsViewModel;
            BindingContext = ViewModel;
        }

        public IInterventionDetailAttachmentsViewModel ViewModel { get; }

        public void SetBadge(int count)
        {
            // A count of zero or less clears the badge text to an empty string; a count of 3
            // becomes "3".
            ViewModel.CountAttachments = count > 0 ? count.ToString() : string.Empty;
        }

        private async void OnAttachmentTapped(object sender, ItemTappedEventArgs e)
        {
            var attachment = e.Item as IInterventionAttachmentViewModel;
            if (attachment == null)
                return;

            await attachment.DisplayAction();
            // Clears the selection only after the action's task completes, so the row is not left
            // highlighted.
            AttachmentsListView.SelectedItem = null;
        }
    }
}

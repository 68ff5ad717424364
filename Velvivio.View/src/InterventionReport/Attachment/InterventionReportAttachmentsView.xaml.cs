/*
 * Attachments page for an intervention report. Initialize forwards the report id to its view
 * model, and a tap on a row hands the choice of action to that row's view model.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.View;
using Velvivio.ViewModel.InterventionReport.Attachment;
using Xamarin.Forms;

namespace Velvivio.View.InterventionReport.Attachment
{
    public partial class InterventionReportAttachmentsView : ContentPage, IInterventionReportAttachmentsView
    {
        #region Fields

        private readonly IInterventionReportAttachmentsViewModel _attachmentsViewModel;

        #endregion

        #region Constructors

        public InterventionReportAttachmentsView(IInterventionReportAttachmentsViewModel attachmentsViewModel)
        {
            InitializeComponent();

            _attachmentsViewModel = attachmentsViewModel;
            BindingContext = _attachmentsViewModel;
        }

        #endregion
        
        #region Methods

        public Task Initialize(Guid interventionReportId)
        {
            return _attachmentsViewModel.Initialize(interventionReportId);
        }
        
        #endregion

        #region Events

        /// <summary>
        /// Items that are not attachment view models are ignored. The row's action gets the
        /// validation and permission flags from the page's view model, and the list selection is
        /// reset only after that action completes.
        /// </summary>
        async void OnAttachmentTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is not IInterventionReportAttachmentViewModel item)
            {
                return;
            }
            await item.DisplayAction(_attachmentsViewModel.IsValidated, _attachmentsViewModel.CanManageAttachments);
            AttachmentsListView.SelectedItem = null;
        }
        
        #endregion
    }
}

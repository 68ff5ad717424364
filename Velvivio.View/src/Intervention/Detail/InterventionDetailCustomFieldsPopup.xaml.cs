/*
 * Code-behind for a popup listing an intervention's custom fields, bound to the injected view
 * model. A tapped field runs its action only when the view model allows editing.
 */
using System;
using Velvivio.ViewModel.Intervention.Detail;
using Xamarin.Forms;

namespace Velvivio.View.Intervention.Detail
{
    public partial class InterventionDetailCustomFieldsPopup
    {
        public InterventionDetailCustomFieldsPopup(
            IInterventionDetailCustomFieldsViewModel viewModel
        )
        {
            InitializeComponent();
            ViewModel = viewModel;
            BindingContext = ViewModel;
        }

        public IInterventionDetailCustomFieldsViewModel ViewModel { get; }

        public void SetBadge(int count)
        {
            // Badge formatting is left to the view model, unlike the attachments popup, which
            // formats the count itself.
            ViewModel.SetBadge(count);
        }

        private async void OnCustomFieldTapped(object sender, ItemTappedEventArgs e)
        {
            var customField = e.Item as IInterventionCustomFieldViewModel;
            if (customField == null)
                return;

            // When editing is not allowed, the tap is ignored, but the selection is still cleared.
            if (ViewModel.CanEditCustomFields)
                await customField.DisplayAction();
            CustomFieldsListView.SelectedItem = null;
        }
    }
}

/*
 * Code-behind for the advanced customer search settings page. Row selections and checkbox changes
 * are both passed synchronously to the view model as the row's data item. Initialize delegates
 * straight to the view model.
 */
using Velvivio.Model.View;
using Velvivio.ViewModel.Settings;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvancedCustomerSearchSettingsView : ContentPage, IAdvancedCustomerSearchSettingsView
    {
        private readonly IAdvancedCustomerSearchSettingsViewModel _advancedCustomerSearchSettingsViewModel;

        #region Constructor

        public AdvancedCustomerSearchSettingsView(IAdvancedCustomerSearchSettingsViewModel advancedCustomerSearchSettingsViewModel)
        {
            InitializeComponent();

            _advancedCustomerSearchSettingsViewModel = advancedCustomerSearchSettingsViewModel;

            BindingContext = _advancedCustomerSearchSettingsViewModel;

            AdvancedCustomerSearchSettingsListView.ItemSelected += OnItemSelected;
        }

        #endregion

        #region Public methods

        public void Initialize()
        {
            _advancedCustomerSearchSettingsViewModel.Initialize();
        }

        #endregion

        #region Handles methods

        /// <summary>
        /// A null item comes from the selection reset below and is skipped, so the view model only
        /// sees real taps.
        /// </summary>
        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;

            _advancedCustomerSearchSettingsViewModel.OnItemSelected(e.SelectedItem);

            // Resetting the selection re-raises this event with null, and it also allows the same
            // row to be tapped again.
            AdvancedCustomerSearchSettingsListView.SelectedItem = null;
        }

        private void OnCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // The cast assumes the sender is a CheckBox; any other sender throws
            // InvalidCastException. The checkbox's BindingContext is its row item, which is what
            // the view model receives.
            var checkBox = (CheckBox)sender;
            _advancedCustomerSearchSettingsViewModel.OnItemChecked(checkBox.BindingContext);
        }

        #endregion
    }
}

/*
 * Code-behind for the advanced settings page. It has the same shape as the customer search
 * settings page, except that the view model's selection and check handlers are awaited. Initialize
 * delegates to the view model.
 */
using Velvivio.Model.View;
using Velvivio.ViewModel.Settings;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvancedSettingsView : ContentPage, IAdvancedSettingsView
    {
        private readonly IAdvancedSettingsViewModel _advancedSettingsViewModel;

        #region Constructor

        public AdvancedSettingsView(IAdvancedSettingsViewModel advancedSettingsViewModel)
        {
            InitializeComponent();

            _advancedSettingsViewModel = advancedSettingsViewModel;

            BindingContext = _advancedSettingsViewModel;

            AdvancedSettingsListView.ItemSelected += OnItemSelected;
        }

        #endregion

        #region Public methods

        public void Initialize()
        {
            _advancedSettingsViewModel.Initialize();
        }

        #endregion

        #region Handles methods

        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;

            // The selection is cleared only after the view model's asynchronous handling finishes,
            // so the row stays highlighted meanwhile.
            await _advancedSettingsViewModel.OnItemSelected(e.SelectedItem);

            AdvancedSettingsListView.SelectedItem = null;
        }

        private async void OnCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Assumes a CheckBox sender; the item passed on is the row's BindingContext.
            var checkBox = (CheckBox)sender;
            await _advancedSettingsViewModel.OnItemChecked(checkBox.BindingContext);
        }

        #endregion
    }
}

/*
 * Shows the countries from CountryHelper sorted by name in the current culture, and filters them
 * as the search text changes. The full sorted list is built once, in the constructor. Initialize
 * must run before each showing: it stores the command, clears the search and marks the current
 * country. The text-changed and tap handlers then work on that stored list and command. The popup
 * closes itself through PopupNavigation on a tap or on cancel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Velvivio.Model.Country;
using Velvivio.Model.View.RgPopup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Country
{
    /// <summary>
    /// Lists the countries, filtered by the search text; tapping one hands it to the caller's
    /// command and closes the popup.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CountrySelectorPopup : PopupPage, ICountrySelectorPopup
    {
        /// <summary>
        /// Every filter result is taken from this list, so results keep the same name order.
        /// </summary>
        private readonly List<CountryModel> _countries;
        /// <summary>
        /// Null until Initialize runs. A tap then only closes the popup.
        /// </summary>
        private ICommand _countrySelectedCommand;

        public CountrySelectorPopup()
        {
            InitializeComponent();

            _countries = CountryHelper.Countries
                .OrderBy(c => c.Name, StringComparer.CurrentCultureIgnoreCase)
                .ToList();
            CountriesListView.ItemsSource = _countries;
        }

        public void Initialize(CountryModel selectedCountry, ICommand countrySelectedCommand)
        {
            _countrySelectedCommand = countrySelectedCommand;

            // Setting an already empty Text raises no change event, so the list is also reset by
            // the direct call below.
            CountrySearchBar.Text = string.Empty;
            ShowCountries(string.Empty);

            // The current country is shown selected; the list is matched by region, the key.
            var selected = _countries.FirstOrDefault(c => string.Equals(c.Region, selectedCountry?.Region, StringComparison.OrdinalIgnoreCase));
            // A country with no matching region, or a null one, leaves nothing selected.
            CountriesListView.SelectedItem = selected;
            if (selected != null)
                CountriesListView.ScrollTo(selected, ScrollToPosition.Center, false);
        }

        /// <summary>
        /// Matches the name ignoring case and accents, the region code, or the dial code with or
        /// without its "+".
        /// </summary>
        private void ShowCountries(string search)
        {
            var text = (search ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                CountriesListView.ItemsSource = _countries;
                return;
            }

            var compareInfo = CultureInfo.CurrentCulture.CompareInfo;
            // For "+33", the name and region tests use "+33", while "33" is compared with the
            // start of the invariant-digit code. So codes 33 and 330 both match. A lone "+" leaves
            // dialCode empty, and the guard stops it from matching every code.
            var dialCode = text.TrimStart('+');
            CountriesListView.ItemsSource = _countries
                .Where(c => compareInfo.IndexOf(c.Name, text, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0
                            || string.Equals(c.Region, text, StringComparison.OrdinalIgnoreCase)
                            || (dialCode.Length > 0 && c.Code.ToString(CultureInfo.InvariantCulture).StartsWith(dialCode, StringComparison.Ordinal)))
                .ToList();
        }

        private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            ShowCountries(e.NewTextValue);
        }

        private async void OnCountryTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is not CountryModel country)
                return;

            // The command runs only when it accepts the country. The popup closes either way.
            if (_countrySelectedCommand?.CanExecute(country) == true)
                _countrySelectedCommand.Execute(country);

            await PopupNavigation.Instance.PopAsync();
        }

        private async void OnCancelClicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}

/*
 * A country picker popup given the currently selected country and an ICommand for the selection.
 */
using System.Windows.Input;
using Velvivio.Model.Country;

namespace Velvivio.Model.View.RgPopup
{
    public interface ICountrySelectorPopup : IRgPopup
    {
        void Initialize(CountryModel selectedCountry, ICommand countrySelectedCommand);
    }
}

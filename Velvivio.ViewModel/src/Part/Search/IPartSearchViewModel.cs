/*
 * Declares part search members. Initialize and ShowPartManufacturers are synchronous, while
 * SelectPart, OpenCategory and GoBack return Tasks, and SelectPart accepts any object.
 */
using Velvivio.Model.Catalog;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Velvivio.ViewModel.Part.Search
{
    public interface IPartSearchViewModel
    {
        ICommand SearchCommand { get; }

        bool CurrentIsRoot { get; }

        void Initialize(bool isSelectMode);
        void ShowPartManufacturers(string manufacturerSearched);
        Task SelectPart(object part);
        Task OpenCategory(ICatalogItem itemViewModel);
        Task GoBack();
    }
}

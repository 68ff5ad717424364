/*
 * Contract for browsing one catalog's tree. Initialization prepares it for a catalog, OpenCategory
 * descends into a category and GoBack climbs back up. CurrentIsRoot reports whether the top level
 * is shown, and parts and manufacturer searches are shown separately.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Velvivio.Model.Catalog;
using Velvivio.Model.View;

namespace Velvivio.ViewModel.Catalog
{
	public interface ICatalogViewModel
	{
		ICommand SearchCommand { get; }

		bool CurrentIsRoot { get; }

		Task ShowPart(ICatalogItem itemViewModel);

		void ShowPartManufacturers(string manufacturerSearched);

		CustomInitialization Initialization(ICatalog catalog, bool mustBePreInit);

		Task OpenCategory(ICatalogItem itemViewModel);

		Task GoBack();
	}
}

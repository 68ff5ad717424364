/*
 * Contract for the catalog list. Initialization prepares the observable Catalogs collection, and
 * the empty and busy flags drive the view's states. ShowCatalog opens one catalog and replaces the
 * current view only when its flag, false by default, is true.
 */
using System.Threading.Tasks;
using Velvivio.Model.Catalog;
using Velvivio.Model.View;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Controls;

namespace Velvivio.ViewModel.Catalog
{
	public interface ICatalogsViewModel
	{
		ExtendedObservableCollection<ICatalog> Catalogs { get; set; }

		string Title { get; }

		bool IsActionRunning { get; }

		bool IsListEmpty { get; }

		CustomInitialization Initialization();

		Task ShowCatalog(ICatalog catalog, bool replaceCurrentView = false);
	}
}

/*
 * Builds leaf and parent catalog item view models asynchronously from an id, a nullable parent id
 * and a display name.
 */
using System;
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Catalog
{
	public interface ICatalogViewModelFactory
	{
		Task<CatalogItemViewModel> CreateCatalogItemViewModel(Guid id, Guid? parentId, string name);

		Task<CatalogParentItemViewModel> CreatCatalogParentItemViewModel(Guid id, Guid? parentId, string name);
	}
}

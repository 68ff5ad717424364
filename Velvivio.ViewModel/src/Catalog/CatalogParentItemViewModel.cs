/*
 * Extends a catalog item with a child list and a HasUnrealizedChildren flag that starts true. Both
 * setters raise a property change only when the new value differs from the stored one.
 */
using System.Collections.Generic;
using Velvivio.Model.Catalog;

namespace Velvivio.ViewModel.Catalog
{
    public class CatalogParentItemViewModel : CatalogItemViewModel
    {
        private IList<ICatalogItem> _children;

        public IList<ICatalogItem> Children
        {
            get => _children;
            set
            {
                // This is the static object.Equals, so lists compare by reference unless the list
                // type overrides Equals. Re-assigning the same instance raises nothing, and
                // in-place edits to the list are not announced through this property.
                if (Equals(_children, value))
                    return;

                _children = value;
                RaisePropertyChanged();
            }
        }

        public bool HasUnrealizedChildren
        {
            get { return _hasUnrealizedChildren; }
            set
            {
                if (_hasUnrealizedChildren == value)
                    return;
                _hasUnrealizedChildren = value;
                RaisePropertyChanged(nameof(HasUnrealizedChildren));
            }
        }

        /// <summary>
        /// Initialised to true, so a new parent reports unrealized children until a caller assigns
        /// false.
        /// </summary>
        private bool _hasUnrealizedChildren = true;
    }
}

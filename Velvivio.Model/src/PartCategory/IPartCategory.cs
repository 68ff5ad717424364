/*
 * Part categories form a tree: ParentCategoryId points upward and the ObservableCollection
 * Children holds sub-categories.
 */
using System;
using System.Collections.ObjectModel;

namespace Velvivio.Model.PartCategory
{
    public interface IPartCategory
    {
        Guid Id { get; }
        Guid CatalogId { get; }
        string Label { get; }
        Guid? ParentCategoryId { get; }
        ObservableCollection<IPartCategory> Children { get; }
    }
}

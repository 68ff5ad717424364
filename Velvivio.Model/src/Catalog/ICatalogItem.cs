/*
 * A catalog entry whose nullable ParentId lets an item have no parent.
 */
using System;

namespace Velvivio.Model.Catalog
{
    public interface ICatalogItem
    {
        Guid Id { get; }

        Guid? ParentId { get; }

        string Name { get; set; }
    }
}

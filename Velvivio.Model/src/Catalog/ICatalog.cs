/*
 * Describes a catalog by id, name and subtitle, and holds its items in a Children list that can be
 * replaced.
 */
using System;
using System.Collections.Generic;

namespace Velvivio.Model.Catalog
{
    public interface ICatalog
    {
        Guid Id { get; }

        string Name { get; }

        string SubTitle { get; }

        IList<ICatalogItem> Children { get; set; }
    }
}

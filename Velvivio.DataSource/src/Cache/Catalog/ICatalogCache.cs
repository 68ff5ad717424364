/*
 * Contract for caching catalogs: batch insert, reading all of them or one by Guid through a
 * builder the caller supplies, and removal, on top of the shared cache contracts for
 * CatalogMetadataRaw.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Catalog;
using Velvivio.Model.Catalog.Raw;

namespace Velvivio.DataSource.Cache.Catalog
{
    public interface ICatalogCache : IManageCache<CatalogMetadataRaw>, IRemoveCache, IMetadataCache<CatalogMetadataRaw>
    {
        Task Insert(IEnumerable<CatalogRaw> catalogs);
        Task<IList<ICatalog>> GetAll(Func<CatalogRaw, ICatalog> builder);
        Task<ICatalog> Find(Guid id,Func<CatalogRaw, ICatalog> builder);
        Task Remove(Guid id);
    }
}

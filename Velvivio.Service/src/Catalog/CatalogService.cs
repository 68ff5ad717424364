/*
 * Reads catalogs from the local catalog cache and converts each raw record into a CatalogModel.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Catalog;
using Velvivio.Model.Catalog;
using Velvivio.Model.Catalog.Raw;
using Velvivio.Resource;
using Velvivio.Toolkit;

namespace Velvivio.Service.Catalog
{
    public class CatalogService : ICatalogService
    {
        private readonly ICatalogCache _catalogCache;
        
        public CatalogService(ICatalogCache catalogCache)
        {
            _catalogCache = catalogCache;
        }
        
        public async Task<IList<ICatalog>> GetAll()
        {
            return await _catalogCache.GetAll(BuildCatalog);
        }

        /// <summary>
        /// A catalog id the cache cannot find becomes a Left carrying the UnableGetCatalog message
        /// for display, instead of a null.
        /// </summary>
        public async Task<IEither<string, ICatalog>> Get(Guid catalogId)
        {
            var catalog = await _catalogCache.Find(catalogId, BuildCatalog);
            return catalog == null
                ? Either.Left<string, ICatalog>(AppResources.UnableGetCatalog)
                : Either.Right<string, ICatalog>(catalog);
        }

        /// <summary>
        /// The raw SupplierName becomes the model's provider. Guid.Parse throws if the stored id is
        /// not a valid Guid.
        /// </summary>
        private ICatalog BuildCatalog(CatalogRaw catalog)
        {
            var id = Guid.Parse(catalog.Id);
            var provider = catalog.SupplierName;
            var type = catalog.Type;
            var name = catalog.Name;
            var year = catalog.Year;
            return new CatalogModel(id, provider, type, name, year);
        }
    }
}

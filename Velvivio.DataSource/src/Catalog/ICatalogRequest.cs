using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.Catalog.Raw;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Catalog
{
    /// <summary>
    /// Convenient method to get updated catalogs
    /// </summary>
    public interface ICatalogRequest
    {
        /// <summary>
        /// Return Catalog based on the Corvette IUser
        /// using AsyncEx library (see IAsyncEx).
        /// Aggreed useful for parallel requests.
        /// </summary>
        /// <param name="serverUri">Corvette server uri</param>
        /// <param name="page">Asked Response Page</param>
        /// <param name="fromDate">Retrieve only data where the creation date or last update
        /// date is later than the one specified in this property</param>
        /// <returns>All updated catalog after date</returns>
        Task<IRight<PaginateData<CatalogRaw>>> Get(Uri serverUri, int page, DateTime fromDate);
    }
}

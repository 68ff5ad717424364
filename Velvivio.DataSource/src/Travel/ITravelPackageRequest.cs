using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.Travel.Raw;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Travel
{
    /// <summary>
    /// Request about travel package
    /// </summary>
    public interface ITravelPackageRequest
    {
        /// <summary>
        /// Get travel packages
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="page">The page</param>
        /// <param name="fromDate">From what date</param>
        /// <returns>Travel packages</returns>
        Task<IRight<PaginateData<TravelPackageRaw>>> Get(Uri serverUri, int page, DateTime fromDate);
    }
}

using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.LaborPrice.Raw;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.LaborPrice
{
    /// <summary>
    /// Labor price request
    /// </summary>
    public interface ILaborPriceRequest
    {
        /// <summary>
        /// Get labor prices
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="page">The page</param>
        /// <param name="fromDate">From what date</param>
        /// <returns>Labor prices</returns>
        Task<IRight<PaginateData<LaborPriceRaw>>> Get(Uri serverUri, int page, DateTime fromDate);
    }
}

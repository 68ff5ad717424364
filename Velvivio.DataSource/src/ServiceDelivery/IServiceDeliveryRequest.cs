using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.ServiceDelivery.Raw;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.ServiceDelivery
{
    /// <summary>
    /// Service delivery request
    /// </summary>
    public interface IServiceDeliveryRequest
    {
        /// <summary>
        /// Get service deliveries
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="page">The page</param>
        /// <param name="fromDate">From what date</param>
        /// <returns>Service deliveries</returns>
        Task<IRight<PaginateData<ServiceDeliveryRaw>>> Get(Uri serverUri, int page, DateTime fromDate);
    }
}

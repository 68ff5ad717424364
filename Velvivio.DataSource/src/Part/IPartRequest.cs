using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.Part.Raw;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Part
{
    /// <summary>
    /// Request about part
    /// </summary>
    public interface IPartRequest
    {
        /// <summary>
        /// Get parts
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="page">The page</param>
        /// <param name="fromDate">From what date</param>
        /// <returns>Parts</returns>
        Task<IRight<PaginateData<PartRaw>>> Get(Uri serverUri, int page, DateTime fromDate);
    }
}

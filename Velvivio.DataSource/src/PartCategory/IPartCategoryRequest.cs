using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.PartCategory.Raw;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.PartCategory
{
    /// <summary>
    /// Request about part category
    /// </summary>
    public interface IPartCategoryRequest
    {
        /// <summary>
        /// Get part categories
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="page">The page</param>
        /// <param name="fromDate">From what date</param>
        /// <returns>Part categories</returns>
        Task<IRight<PaginateData<PartCategoryRaw>>> Get(Uri serverUri, int page, DateTime fromDate);
    }
}

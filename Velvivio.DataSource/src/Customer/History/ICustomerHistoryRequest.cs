using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.Customer.Raw;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Customer.History
{
    /// <summary>
    /// Requests for customer history. Only paged reads exist here: one page per call, holding rows
    /// changed after fromDate.
    /// </summary>
    public interface ICustomerHistoryRequest
    {
        /// <summary>
        /// Return customer history based on the Corvette IUser
        /// using AsyncEx library (see IAsyncEx).
        ///
        /// Aggreed useful for paralallel requests.
        /// </summary>
        /// <param name="serverUri">Corvette server uri</param>
        /// <param name="page">Asked Response Page</param>
        /// <param name="fromDate">Retrieve only data where the creation date or last update
        /// date is later than the one specified in this property</param>
        /// <returns>All updated customer history from after date</returns>
        Task<IRight<PaginateData<CustomerHistoryRaw>>> Get(Uri serverUri, int page, DateTime fromDate);
    }
}

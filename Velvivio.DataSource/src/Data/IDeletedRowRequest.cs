using System;
using System.Threading.Tasks;
using Velvivio.Model.Data.Json;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Data
{
    /// <summary>
    /// Convenient methods to get deleted rows
    /// </summary>
    public interface IDeletedRowRequest
    {
        /// <summary>
        /// Return deleted row based on the Corvette IUser
        /// using AsyncEx library (see IAsyncEx).
        /// Aggreed useful for paralallel requests.
        /// </summary>
        /// <param name="serverUri">Corvette server uri</param>
        /// <param name="fromDate">Retrieve only data where the creation date or last update
        /// date is later than the one specified in this property</param>
        /// <returns>All updated deleted rows after date</returns>
        Task<IRight<DeletedRowsJson>> Get(Uri serverUri, DateTime fromDate);
    }
}

using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.Customer.Raw;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Customer.Equipment
{
    /// <summary>
    /// Requests for equipment energies. Only paged reads exist here: one page per call, holding
    /// rows changed after fromDate.
    /// </summary>
    public interface ICustomerEquipmentEnergyRequest
    {
        /// <summary>
        /// Return customer equipment energy based on the Corvette IUser
        /// using AsyncEx library (see IAsyncEx).
        ///
        /// Aggreed useful for paralallel requests.
        /// </summary>
        /// <param name="serverUri">Corvette server uri</param>
        /// <param name="page">Asked Response Page</param>
        /// <param name="fromDate">Retrieve only data where the creation date or last update
        /// date is later than the one specified in this property</param>
        /// <returns>All updated customer equipment energy from after date</returns>
        Task<IRight<PaginateData<CustomerEquipmentEnergyInfoRaw>>> Get(Uri serverUri, int page, DateTime fromDate);
    }
}

using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Customer.Raw;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Customer.Equipment
{
    /// <summary>
    /// Requests for equipment types. Get pages through types changed after fromDate; New posts a
    /// type.
    /// </summary>
    public interface ICustomerEquipmentTypeRequest
    {
        /// <summary>
        /// Return customer equipment type based on the Corvette IUser
        /// using AsyncEx library (see IAsyncEx).
        ///
        /// Aggreed useful for paralallel requests.
        /// </summary>
        /// <param name="serverUri">Corvette server uri</param>
        /// <param name="page">Asked Response Page</param>
        /// <param name="fromDate">Retrieve only data where the creation date or last update
        /// date is later than the one specified in this property</param>
        /// <returns>All updated customer equipment type from after date</returns>
        Task<IRight<PaginateData<CustomerEquipmentTypeInfoRaw>>> Get(Uri serverUri, int page, DateTime fromDate);

        /// <summary>
        /// Post a new type info to Corvette remote server
        /// </summary>
        /// <param name="serverUri">Corvette server uri</param>
        /// <param name="type">Type info</param>
        Task<bool> New(Uri serverUri, ICustomerEquipmentTypeInfo type);
    }
}

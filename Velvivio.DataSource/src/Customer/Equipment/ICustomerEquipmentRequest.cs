using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Customer.Raw;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Customer.Equipment
{
    /// <summary>
    /// Requests for customer equipment. Delete returns RequestResultEnum, while New and Update
    /// return only a bool.
    /// </summary>
    public interface ICustomerEquipmentRequest
    {
        /// <summary>
        /// Return customer equipment based on the Corvette IUser.
        /// using AsyncEx library (see IAsyncEx).
        ///
        /// Agreed useful for paralallel requests.
        /// </summary>
        /// <param name="serverUri">Corvette server uri</param>
        /// <param name="page">Asked Response Page</param>
        /// <param name="fromDate">Retrieve only data where the creation date or last update
        /// date is later than the one specified in this property</param>
        /// <returns>All updated customer equipments from after date</returns>
        Task<IRight<PaginateData<CustomerEquipmentInfoRaw>>> Get(Uri serverUri, int page, DateTime fromDate);

        /// <summary>
        /// Post a new customer equipment to Corvette remote server
        /// </summary>
        /// <param name="serverUri">Corvette server uri</param>
        /// <param name="equipment">Customer equipment</param>
        Task<bool> New(Uri serverUri, ICustomerEquipmentInfo equipment);

        /// <summary>
        /// Update a customer equipment
        /// </summary>
        /// <param name="serverUri">Corvette server uri</param>
        /// <param name="equipment">Customer equipment</param>
        Task<bool> Update(Uri serverUri, ICustomerEquipmentInfo equipment);
        
        /// <summary>
        /// Remove a customer equipment
        /// </summary>
        /// <param name="serverUri">Corvette server uri</param>
        /// <param name="info">Customer equipment</param>
        Task<RequestResultEnum> Delete(Uri serverUri, ICustomerEquipmentInfo info);
    }
}

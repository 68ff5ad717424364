using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.Customer;
using Velvivio.Model.Customer.Json;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Customer
{
    /// <summary>
    /// Requests that read and push customer records. New and Update report their outcome only as a
    /// bool.
    /// </summary>
    public interface ICustomerRequest
    {
        /// <summary>
        /// Return Customer that share the same customer id
        /// </summary>
        Task<IRight<CustomerInfoJson>> Get(Uri serverUri, Guid customerId);

        /// <summary>
        /// Return Customers based on the Corvette current User
        /// using AsyncEx library (see IAsyncEx).
        /// Aggreed useful for parallel requests.
        /// </summary>
        /// <param name="serverUri">Corvette server uri</param>
        /// <param name="page">Asked Response Page</param>
        /// <param name="fromDate">Retrieve only data where the creation date or last update
        /// date is later than the one specified in this property</param>
        /// <returns>All updated customers after date</returns>
        Task<IRight<PaginateData<CustomerInfoJson>>> Get(Uri serverUri, int page, DateTime fromDate);

        /// <summary>
        /// Post a new customer to Corvette remote server
        /// </summary>
        /// <param name="serverUri">Corvette server uri</param>
        /// <param name="customerInfo">Customer info</param>
        Task<bool> New(Uri serverUri, ICustomerInfo customerInfo);

        /// <summary>
        /// Update customer informations. Be aware the customer id will not be updated. To update the customer id
        /// you must update customer id in corvette database then you must update manually customer id updated.
        /// </summary>
        /// <param name="serverUri">Corvette server uri</param>
        /// <param name="customerInfo">Customer info</param>
        Task<bool> Update(Uri serverUri, ICustomerInfo customerInfo);

        /// <summary>
        /// Update customer intervention place location only.
        /// </summary>
        /// <param name="serverUri">Corvette server uri</param>
        /// <param name="customerInfo">Customer info</param>
        Task<bool> UpdateInterventionPlaceLocation(Uri serverUri, ICustomerInfo customerInfo);
    }
}

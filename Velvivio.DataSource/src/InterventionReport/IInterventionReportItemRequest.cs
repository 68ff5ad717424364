using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.InterventionReport.Item.Json;
using Velvivio.Model.Validator;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.InterventionReport
{
    /// <summary>
    /// Request about intervention report item
    /// </summary>
    public interface IInterventionReportItemRequest
    {
        /// <summary>
        /// Get intervention report items
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="page">The page</param>
        /// <param name="fromDate">From what date</param>
        /// <returns>Intervention report items</returns>
        Task<IRight<PaginateData<InterventionReportItemJson>>> Get(Uri serverUri, int page, DateTime fromDate);

        /// <summary>
        /// Get intervention report items
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="interventionReportId">The intervention report id</param>
        /// <returns>Intervention report items</returns>
        Task<IRight<InterventionReportItemsJson>> Get(Uri serverUri, Guid interventionReportId);

        /// <summary>
        /// Create a new intervention report item
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="item">The item to create</param>
        /// <returns>True if create done with success</returns>
        Task<bool> New(Uri serverUri, IInterventionReportItem item);
        
        /// <summary>
        /// Update the given intervention report item
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="item">The item to update</param>
        /// <returns>True if update done with success</returns>
        Task<bool> Update(Uri serverUri, IInterventionReportItem item);
        
        /// <summary>
        /// Reorder items of the given intervention report
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="interventionReportId">The intervention report id</param>
        /// <param name="items">The items</param>
        /// <returns>True if reorder done with success</returns>
        Task<bool> Reorder(Uri serverUri, Guid interventionReportId, IList<IInterventionReportItem> items);
        
        /// <summary>
        /// Valid validator and items of the given intervention report
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="interventionReportId">The intervention report id</param>
        /// <param name="items">The items</param>
        /// <param name="validator">The validator</param>
        /// <returns>True if valid done with success</returns>
        Task<bool> Validate(Uri serverUri, Guid interventionReportId, IList<IInterventionReportItem> items, IValidatorSummary validator);

        /// <summary>
        /// Delete the given intervention report item
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="item">The item to delete</param>
        /// <returns>True if delete done with success</returns>
        Task<bool> Delete(Uri serverUri, IInterventionReportItem item);
    }
}

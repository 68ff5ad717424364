using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.Intervention.Equipment;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Intervention.Equipment
{
    /// <summary>
    /// Request about intervention equipment
    /// </summary>
    public interface IInterventionEquipmentRequest
    {
        /// <summary>
        /// Get intervention equipments
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="page">The page</param>
        /// <param name="fromDate">From what date</param>
        /// <returns>Intervention equipments</returns>
        Task<IRight<PaginateData<InterventionEquipmentRaw>>> Get(Uri serverUri, int page, DateTime fromDate);
        
        /// <summary>
        /// Link an equipment to the given intervention
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="interventionId">The intervention id</param>
        /// <param name="interventionEquipment">The intervention equipment to link</param>
        /// <returns>True if link done with success</returns>
        Task<bool> Link(Uri serverUri, Guid interventionId, IInterventionEquipmentInfo interventionEquipment);

        /// <summary>
        /// Unlink the given equipment of the given intervention
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="interventionId">The intervention id</param>
        /// <param name="equipmentId">The equipment id</param>
        /// <returns>True if unlink done with success</returns>
        Task<bool> Unlink(Uri serverUri, Guid interventionId, Guid equipmentId);
    }
}

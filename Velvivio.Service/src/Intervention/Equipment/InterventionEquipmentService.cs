/*
 * Links customer equipment to interventions. Get reads the cached link rows of one intervention
 * and builds each through BuildInterventionEquipment, which asynchronously loads the full
 * equipment from the customer equipment service. Link and Unlink call the server first and change
 * the cache only when the server returns true. Both then return that server result. UpdateCache
 * bulk-inserts raw link rows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Intervention.Equipment;
using Velvivio.DataSource.Intervention.Equipment;
using Velvivio.Model.Intervention.Equipment;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Service.Customer.Equipment;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Intervention.Equipment
{
    public class InterventionEquipmentService : IInterventionEquipmentService
    {
        private readonly ISettingsService _settingsService;
        private readonly ICustomerEquipmentService _equipmentService;
        private readonly IInterventionEquipmentCache _equipmentCache;
        private readonly IInterventionEquipmentRequest _equipmentRequest;

        public InterventionEquipmentService(ISettingsService settingsService,
                                            ICustomerEquipmentService equipmentService,
                                            IInterventionEquipmentCache equipmentCache,
                                            IInterventionEquipmentRequest equipmentRequest)
        {
            _settingsService = settingsService;
            _equipmentService = equipmentService;
            _equipmentCache = equipmentCache;
            _equipmentRequest = equipmentRequest;
        }

        public async Task<IList<IInterventionEquipmentInfo>> Get(Guid interventionId)
        {
            var sInterventionId = interventionId.ToString();
            // Intervention ids are compared as strings in the default Guid.ToString() form. The
            // builder is async, so each matching row triggers its own equipment lookup.
            var result = await _equipmentCache.Select(equipment => equipment.InterventionId == sInterventionId, BuildInterventionEquipment).ConfigureAwait(false);
            return result;
        }

        public async Task<bool> Link(Guid interventionId, IInterventionEquipmentInfo interventionEquipment)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            var result = await _equipmentRequest.Link(serverUri, interventionId, interventionEquipment).ConfigureAwait(false);
            if (result)
            {
                // The cached row is built from the link info plus the intervention id, since ToRaw
                // needs the intervention it belongs to.
                await _equipmentCache.Insert(interventionEquipment.ToRaw(interventionId));
            }

            return result;
        }

        public async Task<bool> Unlink(Guid interventionId, IInterventionEquipmentInfo interventionEquipment)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            // The server unlink is keyed by the equipment id, while the cache removal uses
            // InterventionEquipmentId, the link's own id. The two ids differ.
            var result = await _equipmentRequest.Unlink(serverUri, interventionId, interventionEquipment.Equipment.Id).ConfigureAwait(false);
            if (result)
            {
                await _equipmentCache.Remove(interventionEquipment.InterventionEquipmentId).ConfigureAwait(false);
            }

            return result;
        }

        public async Task UpdateCache(IEnumerable<InterventionEquipmentRaw> equipments)
        {
            // Rows are inserted as given, with no equipment lookup.
            await _equipmentCache.Insert(equipments)
                                 .ConfigureAwait(false);
        }

        /// <summary>
        /// Only the link id and equipment id come from the raw row; the rest of the equipment comes
        /// from ICustomerEquipmentService.Get. Guid.Parse throws a FormatException on either
        /// malformed id.
        /// </summary>
        private async Task<IInterventionEquipmentInfo> BuildInterventionEquipment(InterventionEquipmentRaw interventionEquipment)
        {
            var interventionEquipmentId = Guid.Parse(interventionEquipment.Id);
            var equipmentId = Guid.Parse(interventionEquipment.EquipmentId);

            var equipment = await _equipmentService.Get(equipmentId).ConfigureAwait(false);

            return new InterventionEquipmentInfo(interventionEquipmentId, equipment);
        }
    }
}

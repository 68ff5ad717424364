/*
 * Serializes an intervention-equipment link to JSON, writing the link id and the equipment id as
 * Guid strings.
 */
using System;
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.Equipment.Json
{
    public class InterventionEquipmentJson
    {
        /// <summary>
        /// The setters are private; only ToJson, as a member of this class, can fill them.
        /// </summary>
        [JsonProperty("id")] public string InterventionEquipmentId { get; private set; }
        [JsonProperty("equipment_id")] public string EquipmentId { get; private set; }

        public static string ToJson(Guid interventionEquipmentId, Guid equipmentId)
        {
            return JsonConvert.SerializeObject(new InterventionEquipmentJson
            {
                InterventionEquipmentId = interventionEquipmentId.ToString(),
                EquipmentId = equipmentId.ToString()
            });
        }
    }
}

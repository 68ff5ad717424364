/*
 * Reads an intervention-equipment link from a conflict payload and copies its string ids, together
 * with the caller's intervention id, into a raw equipment row without parsing them.
 */
using Velvivio.Model.Intervention.Raw;
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.Json
{
    public class InterventionEquipmentConflict
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("equipment_id")] public string EquipmentId { get; set; }


        public InterventionEquipmentRaw ToRaw(string interventionId)
        {
            return new InterventionEquipmentRaw
            {
                Id = Id,
                InterventionId = interventionId,
                EquipmentId = EquipmentId
            };
        }
    }
}

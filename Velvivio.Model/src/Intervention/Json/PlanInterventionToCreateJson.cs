/*
 * Combines a new intervention and an appointment into one JSON body under intervention and
 * appointment keys. It reuses InterventionToCreateJson.ToModel and NewAppointmentJson.ToModel, so
 * each half has the same shape those builders produce.
 */
using Velvivio.Model.Appointment;
using Velvivio.Model.Appointment.Json;
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.Json
{
    public class PlanInterventionToCreateJson
    {
        [JsonProperty("intervention")] public InterventionToCreateJson Intervention { get; set; }
        [JsonProperty("appointment")] public NewAppointmentJson Appointment { get; set; }

        public static string ToJson(IIntervention intervention, IAppointment appointment, bool isSmsNotificationEnabled, bool isSynchronizationEnabled)
        {
            return JsonConvert.SerializeObject(new PlanInterventionToCreateJson
            {
                Intervention = InterventionToCreateJson.ToModel(intervention, isSmsNotificationEnabled, isSynchronizationEnabled),
                Appointment = NewAppointmentJson.ToModel(appointment)
            });
        }
    }
}

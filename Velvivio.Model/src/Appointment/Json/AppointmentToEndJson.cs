/*
 * Serializes the body that ends an appointment: the id as a string under "appointment_id" and the
 * end time, formatted by ToZeroUtc, under "end_date_time".
 */
using System;
using Velvivio.Toolkit.Extensions;
using Newtonsoft.Json;

namespace Velvivio.Model.Appointment.Json
{
    public class AppointmentToEndJson
    {
        [JsonProperty("appointment_id")] public string AppointmentId { get; set; }
        [JsonProperty("end_date_time")] public string EndDateTime { get; set; }

        #region Static Method(s)

        public static string ToJson(Guid appointmentId, DateTime endDate)
        {
            return JsonConvert.SerializeObject(new AppointmentToEndJson
            {
                AppointmentId = appointmentId.ToString(),
                EndDateTime = endDate.ToZeroUtc()
            });
        }

        #endregion
    }
}

/*
 * Serializes the body that starts an appointment: the repairman id as a string under
 * "repairman_id" and the start time, formatted by ToZeroUtc, under "start_date_time".
 */
using System;
using Velvivio.Toolkit.Extensions;
using Newtonsoft.Json;

namespace Velvivio.Model.Appointment.Json
{
    public class AppointmentToStartJson
    {
        [JsonProperty("repairman_id")] public string RepairmanId { get; set; }
        [JsonProperty("start_date_time")] public string StartDateTime { get; set; }

        #region Static Method(s)

        public static string ToJson(Guid repairmanId, DateTime startDateTime)
        {
            return JsonConvert.SerializeObject(new AppointmentToStartJson
            {
                RepairmanId = repairmanId.ToString(),
                StartDateTime = startDateTime.ToZeroUtc()
            });
        }

        #endregion
    }
}

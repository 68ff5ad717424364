/*
 * Body sent to create a report: its id, its creation date as a string formatted by ToZeroUtc, and
 * its intervention id.
 */
using Velvivio.Toolkit.Extensions;
using Newtonsoft.Json;

namespace Velvivio.Model.InterventionReport.Json
{
    public class InterventionReportJson
    {
        [JsonProperty("intervention_report_id")]
        public string Id { get; set; }

        [JsonProperty("creation_date")]
        public string CreationDate { get; set; }

        [JsonProperty("intervention_id")]
        public string InterventionId { get; set; }

        /// <summary>
        /// Uses default serializer settings, unlike the other ToJson methods here. A null value
        /// would therefore be written as null rather than dropped.
        /// </summary>
        public static string ToJson(IInterventionReportToCreate interventionReportToCreate)
        {
            return JsonConvert.SerializeObject(new InterventionReportJson
            {
                Id = interventionReportToCreate.Id.ToString(),
                CreationDate = interventionReportToCreate.CreationDate.ToZeroUtc(),
                InterventionId = interventionReportToCreate.InterventionId.ToString()
            });
        }
    }
}

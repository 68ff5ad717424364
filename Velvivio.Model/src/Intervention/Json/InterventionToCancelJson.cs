/*
 * Builds the JSON body for cancelling an intervention from two optional contract flags.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.Json
{
    public class InterventionToCancelJson
    {
        /// <summary>
        /// A null flag drops its key entirely, so passing both as null serializes to {}, while
        /// false is still written explicitly.
        /// </summary>
        [JsonProperty("extend_deadline_contract", NullValueHandling = NullValueHandling.Ignore)] public bool? ExtendDeadlineContract { get; set; }
        [JsonProperty("disable_relaunch_contract", NullValueHandling = NullValueHandling.Ignore)] public bool? DisableRelaunchContract { get; set; }

        public static string ToJson(bool? extendDeadlineContract, bool? disableRelaunchContract)
        {
            return JsonConvert.SerializeObject(new InterventionToCancelJson
            {
                ExtendDeadlineContract = extendDeadlineContract,
                DisableRelaunchContract = disableRelaunchContract
            });
        }
    }
}

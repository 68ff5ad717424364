/*
 * JSON shape for a company's validation of a document. It holds a time, a validator and the
 * prerequisites flag, but no signature.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.Document.Json
{
    public class DocumentValidationByCompanyJson
    {
        [JsonProperty("at")]
        public string At { get; set; }

        [JsonProperty("by")]
        public string By { get; set; }

        [JsonProperty("ignore_multi_repairmen_prerequisites")]
        public bool IgnoreMultiRepairmenPrerequisites { get; set; }
    }
}

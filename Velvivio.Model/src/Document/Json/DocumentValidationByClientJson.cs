/*
 * JSON shape for a client's validation of a document: the time, the signature file content, the
 * signer, and a flag to skip multi-repairmen prerequisites.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.Document.Json
{
    public class DocumentValidationByClientJson
    {
        [JsonProperty("at")]
        public string At { get; set; }

        [JsonProperty("signature_content_file")]
        public string Signature { get; set; }

        /// <summary>
        /// When SignedBy is null, the key is left out of the JSON rather than written as null.
        /// </summary>
        [JsonProperty("signed_by", NullValueHandling = NullValueHandling.Ignore)]
        public string SignedBy { get; set; }

        [JsonProperty("ignore_multi_repairmen_prerequisites")]
        public bool IgnoreMultiRepairmenPrerequisites { get; set; }
    }
}

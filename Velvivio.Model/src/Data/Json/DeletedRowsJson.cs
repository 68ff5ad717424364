/*
 * JSON reply listing deleted rows, with the latest update date kept as unparsed text.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Velvivio.Model.Data.Json
{
    public class DeletedRowsJson
    {
        [JsonProperty("latest_updated_date")]
        public string LatestUpdatedDate { get; set; }
        [JsonProperty("deleted_rows")]
        public IList<DeletedRowModel> Items { get; set; }
    }
}

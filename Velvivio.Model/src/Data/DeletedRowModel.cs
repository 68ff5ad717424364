/*
 * Carries the id and type of a deleted row, read from the JSON keys row_id and type.
 */
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.Data
{
    public class DeletedRowModel
    {
        [JsonProperty("row_id")]
        public string Id { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }
}

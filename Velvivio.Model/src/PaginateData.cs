/*
 * Generic holder for one page of a paged JSON response: Newtonsoft maps the snake_case keys onto
 * page counters, a latest-updated date kept as an unparsed string, and that page's entries of type
 * T.
 */
using System.Collections.Generic;
using Newtonsoft.Json;


namespace Velvivio.Model
{
    public class PaginateData<T> where T : class
    {
        [JsonProperty("total_pages")]
        public int TotalPages { get; set; }

        [JsonProperty("total_entries")]
        public int TotalEntries { get; set; }

        [JsonProperty("page_size")]
        public int PageSize { get; set; }

        [JsonProperty("page_number")]
        public int PageNumber { get; set; }

        [JsonProperty("latest_updated_date")]
        public string LatestUpdatedDate { get; set; }

        [JsonProperty("entries")]
        public IList<T> Entries { get; set; }
    }
}

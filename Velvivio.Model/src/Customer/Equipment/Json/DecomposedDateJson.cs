/*
 * Date split into nullable year, month and day, so a partial date such as a year alone can be
 * written. NullValueHandling.Include makes each key appear, as null when unset, even when
 * serializer settings skip nulls.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.Customer.Equipment.Json
{
    public class DecomposedDateJson
    {
        public DecomposedDateJson(int? year, int? month, int? day)
        {
            Year = year;
            Month = month;
            Day = day;
        }

        [JsonProperty("year", NullValueHandling = NullValueHandling.Include)]
        public int? Year { get; private set; }

        [JsonProperty("month", NullValueHandling = NullValueHandling.Include)]
        public int? Month { get; private set; }

        [JsonProperty("day", NullValueHandling = NullValueHandling.Include)]
        public int? Day { get; private set; }
    }
}

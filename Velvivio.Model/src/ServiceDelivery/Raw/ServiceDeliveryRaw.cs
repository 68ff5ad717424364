/*
 * Maps a service delivery from JSON onto a SQLite row and keeps vat and price as text.
 * UpdateSearchFields derives lowercase, accent-free copies of Description and ExternalReference
 * into indexed columns for searching.
 */
using Diacritics.Extensions;
using Velvivio.Model.Cache;
using Newtonsoft.Json;
using SQLite;

namespace Velvivio.Model.ServiceDelivery.Raw
{
    public class ServiceDeliveryRaw : SQLiteObject
    {
        [JsonProperty("service_delivery_id")]
        [PrimaryKey, Indexed]
        public string Id { get; set; }

        [JsonProperty("description"), Indexed]
        public string Description { get; set; }

        [JsonProperty("vat")]
        public string Vat { get; set; }

        [JsonProperty("price")]
        public string Price { get; set; }

        [JsonProperty("external_reference")]
        public string ExternalReference { get; set; }

        [Indexed] public string DescriptionCleaned { get; set; }
        [Indexed] public string ExternalReferenceCleaned { get; set; }

        /// <summary>
        /// Example: "Révision" becomes "revision". A null or empty source leaves its cleaned column
        /// untouched, so call this after both source fields are set.
        /// </summary>
        public void UpdateSearchFields()
        {
            if (!string.IsNullOrEmpty(Description))
            {
                DescriptionCleaned = Description.RemoveDiacritics().ToLower();
            }

            if (!string.IsNullOrEmpty(ExternalReference))
            {
                ExternalReferenceCleaned = ExternalReference.RemoveDiacritics().ToLower();
            }
        }
    }
}

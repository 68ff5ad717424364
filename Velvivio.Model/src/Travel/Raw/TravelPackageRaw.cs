/*
 * Maps a travel package from JSON onto a SQLite row. Distance is nullable, so an absent or null
 * distance stays null rather than 0, while vat and price stay text. UpdateSearchFields fills
 * accent-free lowercase copies of Description and ExternalReference for indexed search.
 */
using Diacritics.Extensions;
using Velvivio.Model.Cache;
using Newtonsoft.Json;
using SQLite;

namespace Velvivio.Model.Travel.Raw
{
    public class TravelPackageRaw : SQLiteObject
    {
        [JsonProperty("travel_package_id")]
        [PrimaryKey, Indexed]
        public string Id { get; set; }

        [JsonProperty("description"), Indexed]
        public string Description { get; set; }

        [JsonProperty("distance")]
        public int? Distance { get; set; }

        [JsonProperty("vat")]
        public string Vat { get; set; }

        [JsonProperty("price")]
        public string Price { get; set; }

        [JsonProperty("external_reference")]
        public string ExternalReference { get; set; }

        [Indexed] public string DescriptionCleaned { get; set; }
        [Indexed] public string ExternalReferenceCleaned { get; set; }

        /// <summary>
        /// Example: "Déplacement" becomes "deplacement". A null or empty source leaves its cleaned
        /// column as it was, so call this after both source fields are set.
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

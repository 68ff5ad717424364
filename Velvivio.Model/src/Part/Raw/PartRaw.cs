/*
 * Maps one part record both from the JSON feed (snake_case keys) and onto a SQLite table. Ids and
 * prices stay as the strings received. The *Cleaned columns carry no JSON name and are filled only
 * by UpdateSearchFields, which strips accents from each source text and lowercases it so indexed
 * searches compare normalized text. Call it after the source properties are set and before the row
 * is written, or the cleaned columns lag behind.
 */
using Diacritics.Extensions;
using Velvivio.Model.Cache;
using Newtonsoft.Json;
using SQLite;

namespace Velvivio.Model.Part.Raw
{
    public class PartRaw : SQLiteObject
    {
        [JsonProperty("part_id")]
        [PrimaryKey, Indexed]
        public string Id { get; set; }

        [JsonProperty("catalog_id")]
        [Indexed]
        public string CatalogId { get; set; }

        [JsonProperty("unit_type_id")]
        [Indexed]
        public string UnitTypeId { get; set; }

        [JsonProperty("category_id")]
        [Indexed]
        public string CategoryId { get; set; }

        [JsonProperty("bar_code")]
        public string BarCode { get; set; }

        [JsonProperty("reference")]
        public string Reference { get; set; }

        [JsonProperty("manufacturer_reference")]
        public string ManufacturerReference { get; set; }

        [JsonProperty("manufacturer"), Indexed]
        public string Manufacturer { get; set; }

        [JsonProperty("designation")]
        public string Designation { get; set; }

        [JsonProperty("technical_designation")]
        public string TechnicalDesignation { get; set; }

        /// <summary>
        /// Price fields are strings here while PartModel holds floats, so they must be parsed when
        /// a model is built from this row.
        /// </summary>
        [JsonProperty("buying_price")]
        public string BuyingPrice { get; set; }

        [JsonProperty("public_price")]
        public string PublicPrice { get; set; }

        [JsonProperty("eco_tax")]
        public string EcoTax { get; set; }

        [JsonProperty("notes")]
        public string Notes { get; set; }

        [JsonProperty("external_id")]
        public string ExternalId { get; set; }

        /// <summary>
        /// Indexed search copies of the fields above, written only by UpdateSearchFields.
        /// </summary>
        [Indexed] public string BarCodeCleaned { get; set; }
        [Indexed] public string ReferenceCleaned { get; set; }
        [Indexed] public string ManufacturerReferenceCleaned { get; set; }
        [Indexed] public string ManufacturerCleaned { get; set; }
        [Indexed] public string DesignationCleaned { get; set; }
        [Indexed] public string TechnicalDesignationCleaned { get; set; }
        [Indexed] public string ExternalIdCleaned { get; set; }

        /// <summary>
        /// Example: Designation "Câble Élec" becomes DesignationCleaned "cable elec". A null or
        /// empty source skips its assignment, so the cleaned value keeps whatever it held before
        /// (null on a new instance) instead of being cleared.
        /// </summary>
        public void UpdateSearchFields()
        {
            if (!string.IsNullOrEmpty(BarCode))
            {
                BarCodeCleaned = BarCode.RemoveDiacritics().ToLower();
            }

            if (!string.IsNullOrEmpty(Reference))
            {
                ReferenceCleaned = Reference.RemoveDiacritics().ToLower();
            }

            if (!string.IsNullOrEmpty(ManufacturerReference))
            {
                ManufacturerReferenceCleaned = ManufacturerReference.RemoveDiacritics().ToLower();
            }

            if (!string.IsNullOrEmpty(Manufacturer))
            {
                ManufacturerCleaned = Manufacturer.RemoveDiacritics().ToLower();
            }

            if (!string.IsNullOrEmpty(Designation))
            {
                DesignationCleaned = Designation.RemoveDiacritics().ToLower();
            }

            if (!string.IsNullOrEmpty(TechnicalDesignation))
            {
                TechnicalDesignationCleaned = TechnicalDesignation.RemoveDiacritics().ToLower();
            }

            if (!string.IsNullOrEmpty(ExternalId))
            {
                ExternalIdCleaned = ExternalId.RemoveDiacritics().ToLower();
            }
        }
    }
}

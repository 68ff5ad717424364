/*
 * SQLite row, also read from JSON, for a labor price. VAT and price are kept as strings. Two extra
 * indexed columns hold search-normalised copies of the description and external reference.
 */
using Diacritics.Extensions;
using Velvivio.Model.Cache;
using Newtonsoft.Json;
using SQLite;
using System;

namespace Velvivio.Model.LaborPrice.Raw
{
	public class LaborPriceRaw : SQLiteObject
	{
		[JsonProperty("labor_price_id"), PrimaryKey, Indexed]
		public string Id { get; set; }

		[JsonProperty("description"), Indexed]
		public string Description { get; set; }

		[JsonProperty("vat")]
		public string Vat { get; set; }

		[JsonProperty("price")]
		public string Price { get; set; }

		[JsonProperty("external_reference"), Indexed]
		public string ExternalReference { get; set; }

		[JsonProperty("is_default"), Indexed]
		public bool IsDefault { get; set; }

		[Indexed]
		public string DescriptionCleaned { get; set; }

		[Indexed]
		public string ExternalReferenceCleaned { get; set; }

		/// <summary>
		/// Fills each cleaned column with the source text after removing diacritics and
		/// lowercasing, so "Réparation" becomes "reparation". A null or empty source leaves its
		/// cleaned column as it was.
		/// </summary>
		public void UpdateSearchFields()
		{
			{
				if (!string.IsNullOrEmpty(Description))
				{
					DescriptionCleaned = Description.RemoveDiacritics().ToLower();
				}
			}
			{
				if (!string.IsNullOrEmpty(ExternalReference))
				{
					ExternalReferenceCleaned = ExternalReference.RemoveDiacritics().ToLower();
				}
			}
		}
	}
}

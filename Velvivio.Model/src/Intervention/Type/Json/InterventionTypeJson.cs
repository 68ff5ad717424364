/*
 * Maps an intervention type from the JSON payload and converts it into a cache row. ToRaw copies
 * most fields unchanged. The category, time-spent, rounding and VAT-rate codes stay as unparsed
 * strings, which the ToEnum methods of the type helpers can turn into enums.
 */
using System.Collections.Generic;
using Velvivio.Model.Intervention.Raw;
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.Type.Json
{
	public class InterventionTypeJson
	{
		[JsonProperty("intervention_type_id")]
		public string Id { get; set; }
		[JsonProperty("name")]
		public string Name { get; set; }
		[JsonProperty("color")]
		public string Color { get; set; }
		[JsonProperty("category")]
		public string Category { get; set; }
		/// <summary>
		/// A boolean missing from the payload keeps its default, false.
		/// </summary>
		[JsonProperty("is_default")]
		public bool IsDefault { get; set; }
		[JsonProperty("not_add_travel_package")]
		public bool NotAddTravelPackage { get; set; }
		[JsonProperty("calculating_time_spent_type")]
		public string CalculatingTimeSpentType { get; set; }
		[JsonProperty("rounded_unit_type")]
		public string RoundedUnitType { get; set; }
		/// <summary>
		/// Nullable, so an absent or null minimum stays null rather than becoming 0.
		/// </summary>
		[JsonProperty("minimum_time_spent")]
		public int? MinimumTimeSpent { get; set; }
		[JsonProperty("rounded_unit_type_offered")]
		public string RoundedUnitTypeOffered { get; set; }
		[JsonProperty("vat_rate_type")]
		public string VatRateType { get; set; }
		[JsonProperty("vat")]
		public IList<float> Vat { get; set; }
		[JsonProperty("is_sms_notification_enabled")]
		public bool IsSmsNotificationEnabled { get; set; }
		[JsonProperty("is_synchronization_enabled")]
		public bool IsSynchronizationEnabled { get; set; }

		/// <summary>
		/// Vat is the only field that is reshaped. A list is stored as its JSON array text, and a
		/// null list stays null instead of becoming the text "null".
		/// </summary>
		public InterventionTypeRaw ToRaw() => new InterventionTypeRaw
		{
			Id = Id,
			Name = Name,
			Color = Color,
			Category = Category,
			IsDefault = IsDefault,
			NotAddTravelPackage = NotAddTravelPackage,
			CalculatingTimeSpentType = CalculatingTimeSpentType,
			RoundedUnitType = RoundedUnitType,
			MinimumTimeSpent = MinimumTimeSpent,
			RoundedUnitTypeOffered = RoundedUnitTypeOffered,
			VatRateType = VatRateType,
			Vat = Vat == null ? null : JsonConvert.SerializeObject(Vat),
			IsSmsNotificationEnabled = IsSmsNotificationEnabled,
			IsSynchronizationEnabled = IsSynchronizationEnabled
		};
	}
}

/*
 * SQLite cache row for an intervention type as received from JSON. The enum-like fields stay as
 * unparsed strings. Vat holds the rate list as JSON text, or null when the source list was null.
 */
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.Intervention.Raw
{
	public class InterventionTypeRaw : SQLiteObject
	{
		[PrimaryKey, Indexed]
		public string Id { get; set; }
		public string Name { get; set; }
		public string Color { get; set; }
		public string Category { get; set; }
		public bool IsDefault { get; set; }
		public bool NotAddTravelPackage { get; set; }
		public string CalculatingTimeSpentType { get; set; }
		public string RoundedUnitType { get; set; }
		public int? MinimumTimeSpent { get; set; }
		public string RoundedUnitTypeOffered { get; set; }
		public string VatRateType { get; set; }
		public string Vat { get; set; }
		public bool IsSmsNotificationEnabled { get; set; }
		public bool IsSynchronizationEnabled { get; set; }
	}
}

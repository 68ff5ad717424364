/*
 * Serialises an optional date as a "value" object. The value is null when no date is given;
 * otherwise it is a year, month and day JSON object.
 */
using Velvivio.Model.Customer.Equipment.Json;
using Velvivio.Toolkit.Types;
using Newtonsoft.Json;

namespace Velvivio.Model.Json
{
	public class NullableDecomposedDate
	{
		public NullableDecomposedDate(DecomposedDate date)
		{
			Value = date == null ? null : new DecomposedDateJson(date.Year, date.Month, date.Day);
		}

		[JsonProperty("value")]
		public DecomposedDateJson Value { get; private set; }
	}
}

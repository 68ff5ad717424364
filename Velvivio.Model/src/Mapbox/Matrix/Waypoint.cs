/*
 * One source or destination point in a matrix reply. Its location is converted to a Position, and
 * Distance stays null when the reply omits it.
 */
using Velvivio.Toolkit.Json;
using Mapsui.UI.Forms;
using Newtonsoft.Json;

namespace Velvivio.Model.Mapbox.Matrix
{
	public class Waypoint
	{
		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("location"), JsonConverter(typeof(LngLatToPositionConverter))]
		public Position Location { get; set; }

		[JsonProperty("distance", NullValueHandling = NullValueHandling.Ignore)]
		public double? Distance { get; set; }
	}
}

/*
 * Point geometry of a geocoding feature, with coordinates converted to a Position. Its two
 * optional flags stay null when the reply leaves them out.
 */
using Velvivio.Toolkit.Json;
using Mapsui.UI.Forms;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.Mapbox.Geocoding
{
	public class Geometry
	{
		[JsonProperty("type")]
		public string Type { get; set; }

		[JsonProperty("coordinates"), JsonConverter(typeof(LngLatToPositionConverter))]
		public Position Coordinates { get; set; }

		[JsonProperty("interpolated", NullValueHandling = NullValueHandling.Ignore)]
		public bool? Interpolated { get; set; }

		[JsonProperty("omitted", NullValueHandling = NullValueHandling.Ignore)]
		public bool? Omitted { get; set; }
	}
}

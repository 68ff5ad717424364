/*
 * Mapbox Matrix reply. The durations and distances tables are indexed by source first, then
 * destination, in the order of the Sources and Destinations lists. Either table may be absent and
 * stay null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Velvivio.Model.Mapbox.Matrix
{
	public class MatrixResponse
	{
		[JsonProperty("code")]
		public string Code { get; set; }

		[JsonProperty("durations", NullValueHandling = NullValueHandling.Ignore)]
		public List<List<double>> Durations { get; set; }

		[JsonProperty("distances", NullValueHandling = NullValueHandling.Ignore)]
		public List<List<double>> Distances { get; set; }

		[JsonProperty("sources")]
		public List<Waypoint> Sources { get; set; }

		[JsonProperty("destinations")]
		public List<Waypoint> Destinations { get; set; }
	}
}

/*
 * Shared shape of Mapbox geocoding replies. The Order values fix serialisation order as type, then
 * features, then attribution, leaving slot 1 for subclasses.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Velvivio.Model.Mapbox.Geocoding
{
	public abstract class GeocodeResponse
	{
		[JsonProperty("type", Order = 0)]
		public string Type { get; set; }

		[JsonProperty("features", Order = 2)]
		public List<Feature> Features { get; set; }

		[JsonProperty("attribution", Order = 3)]
		public string Attribution { get; set; }
	}
}

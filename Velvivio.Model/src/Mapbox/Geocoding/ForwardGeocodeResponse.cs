/*
 * Forward geocoding reply that adds the query terms. Order 1 places them between the base type and
 * features.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Velvivio.Model.Mapbox.Geocoding
{
	public class ForwardGeocodeResponse : GeocodeResponse
	{
		[JsonProperty("query", Order = 1)]
		public List<string> Query { get; set; }
	}
}

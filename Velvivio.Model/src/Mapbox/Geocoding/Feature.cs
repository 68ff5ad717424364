/*
 * Deserialisation target for one Mapbox geocoding result, mapping snake_case JSON fields onto
 * properties. Custom converters turn the bbox array into a Mapsui MRect and the center and
 * geometry coordinates into a Position. Optional fields such as address, matching text, bbox and
 * context use NullValueHandling.Ignore. Nulls are therefore skipped when writing, and a JSON null
 * leaves the property at its default when reading.
 */
using Velvivio.Toolkit.Json;
using Mapsui;
using Mapsui.UI.Forms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Velvivio.Model.Mapbox.Geocoding
{
	public class Feature
	{
		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("type")]
		public string Type { get; set; }

		[JsonProperty("place_type")]
		public List<string> PlaceType { get; set; }

		[JsonProperty("relevance")]
		public double Relevance { get; set; }

		[JsonProperty("address", NullValueHandling = NullValueHandling.Ignore)]
		public string Address { get; set; }

		[JsonProperty("properties")]
		public Properties Properties { get; set; }

		[JsonProperty("text")]
		public string Text { get; set; }

		[JsonProperty("place_name")]
		public string PlaceName { get; set; }

		[JsonProperty("matching_text", NullValueHandling = NullValueHandling.Ignore)]
		public string MatchingText { get; set; }

		[JsonProperty("matching_place_name", NullValueHandling = NullValueHandling.Ignore)]
		public string MatchingPlaceName { get; set; }

		[JsonProperty("bbox", NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(BboxToMRectConverter))]
		public MRect Bbox { get; set; }

		[JsonProperty("center"), JsonConverter(typeof(LngLatToPositionConverter))]
		public Position Center { get; set; }

		[JsonProperty("geometry")]
		public Geometry Geometry { get; set; }

		/// <summary>
		/// Each entry of the context array is kept as a string-to-string map.
		/// </summary>
		[JsonProperty("context", NullValueHandling = NullValueHandling.Ignore)]
		public List<Dictionary<string, string>> Context { get; set; }
	}
}

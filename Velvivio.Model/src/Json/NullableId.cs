/*
 * Wraps an optional Guid in a JSON "value" field, emitting null when the id is absent.
 */
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.Json
{
	public class NullableId
	{
		public NullableId(Guid? id)
		{
			Value = id.HasValue ? id.Value.ToString() : null;
		}

		[JsonProperty("value")]
		public string Value { get; private set; }
	}
}

/*
 * Wraps an invoice type as a JSON object whose single "value" field holds the type's string form.
 */
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.Invoice.Type.Json
{
	public class InvoiceTypeJson
	{
		public InvoiceTypeJson(InvoiceTypeEnum type)
		{
			Value = type.AsString();
		}

		[JsonProperty("value")]
		public string Value { get; private set; }
	}
}

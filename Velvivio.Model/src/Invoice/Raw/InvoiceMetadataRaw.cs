/*
 * SQLite row recording when invoice data was last updated. The constructor sets a fixed key, so
 * new instances target the same row.
 */
using Velvivio.Model.Cache;
using SQLite;
using System;

namespace Velvivio.Model.Invoice.Raw
{
	public class InvoiceMetadataRaw : SQLiteObject, IMetadata
	{
		public InvoiceMetadataRaw()
		{
			Id = "METADATA";
		}

		[PrimaryKey]
		public string Id { get; set; }

		public DateTimeOffset LastUpdated { get; set; }
	}
}

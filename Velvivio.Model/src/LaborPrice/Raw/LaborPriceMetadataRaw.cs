/*
 * SQLite row recording when labor price data was last updated. A fixed key set in the constructor
 * makes new instances target one row.
 */
using Velvivio.Model.Cache;
using SQLite;
using System;

namespace Velvivio.Model.LaborPrice.Raw
{
	public class LaborPriceMetadataRaw : SQLiteObject, IMetadata
	{
		public LaborPriceMetadataRaw()
		{
			Id = "METADATA";
		}

		[PrimaryKey]
		public string Id { get; set; }

		public DateTimeOffset LastUpdated { get; set; }
	}
}

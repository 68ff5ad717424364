/*
 * SQLite row recording when part category data was last updated. A fixed key set in the
 * constructor makes new instances target one row.
 */
using Velvivio.Model.Cache;
using SQLite;
using System;

namespace Velvivio.Model.PartCategory.Raw
{
	public class PartCategoryMetadataRaw : SQLiteObject, IMetadata
	{
		public PartCategoryMetadataRaw()
		{
			Id = "METADATA";
		}

		[PrimaryKey]
		public string Id { get; set; }

		public DateTimeOffset LastUpdated { get; set; }
	}
}

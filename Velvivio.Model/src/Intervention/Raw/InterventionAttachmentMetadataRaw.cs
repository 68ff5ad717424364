/*
 * Cache row that records when intervention attachments were last updated. Every new instance takes
 * the primary key "METADATA", so all fresh instances share one key.
 */
using System;
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.Intervention.Raw
{
	public class InterventionAttachmentMetadataRaw : SQLiteObject, IMetadata
	{
		public InterventionAttachmentMetadataRaw()
		{
			Id = "METADATA";
		}

		[PrimaryKey]
		public string Id { get; set; }

		public DateTimeOffset LastUpdated { get; set; }
	}
}

/*
 * Metadata of a picture attached to a part category. ToRaw turns it into an SQLite row with its
 * Guids written as strings. Given the image bytes, ToJson produces the payload built by
 * PartCategoryPictureJson.
 */
using Velvivio.Model.Catalog.Raw;
using Velvivio.Model.PartCategory.Json;
using System;

namespace Velvivio.Model.PartCategory
{
	public class PartCategoryPictureInfo : IPartCategoryPictureInfo
	{
		public PartCategoryPictureInfo(Guid id, Guid catalogId, Guid categoryId, string name, bool isDefault)
		{
			Id = id;
			CatalogId = catalogId;
			CategoryId = categoryId;
			Name = name;
			IsDefault = isDefault;
		}

		public Guid Id { get; }

		public Guid CatalogId { get; }

		public Guid CategoryId { get; }

		public string Name { get; }

		public bool IsDefault { get; }

		public PartCategoryPictureInfoRaw ToRaw()
		{
			return new PartCategoryPictureInfoRaw
			{
				Id = Id.ToString(),
				CatalogId = CatalogId.ToString(),
				CategoryId = CategoryId.ToString(),
				Name = Name,
				IsDefault = IsDefault
			};
		}

		/// <summary>
		/// The JSON holds only the id, name and Base64 content; the catalog, category and default
		/// flag are left out.
		/// </summary>
		public string ToJson(byte[] content)
		{
			return PartCategoryPictureJson.ToJson(this, content);
		}
	}
}

/*
 * JSON payload for a part-category picture, holding its id, name and Base64-encoded content.
 */
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.PartCategory.Json
{
	public class PartCategoryPictureJson
	{
		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("content")]
		public string Content { get; set; }

		/// <summary>
		/// Builds and serialises the payload in one step. A null content array fails inside
		/// Convert.ToBase64String.
		/// </summary>
		public static string ToJson(IPartCategoryPictureInfo pictureInfo, byte[] content)
		{
			var pictureInfoJson = new PartCategoryPictureJson
			{
				Id = pictureInfo.Id.ToString(),
				Name = pictureInfo.Name,
				Content = Convert.ToBase64String(content),
			};
			return JsonConvert.SerializeObject(pictureInfoJson);
		}
	}
}

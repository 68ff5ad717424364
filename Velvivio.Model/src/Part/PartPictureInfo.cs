/*
 * Describes one stored picture of a part and converts it two ways. ToRaw turns each Guid into its
 * string form for the SQLite row type. ToJson hands this description and the image bytes to
 * PartPictureJson for the outgoing payload. Instances are immutable once constructed.
 */
using System;
using Velvivio.Model.Part.Json;
using Velvivio.Model.Catalog.Raw;

namespace Velvivio.Model.Part
{
    public class PartPictureInfo : IPartPictureInfo
    {
        public PartPictureInfo(
            Guid id,
            Guid catalogId,
            Guid categoryId,
            string name,
            bool isDefault)
        {
            Id = id;
            CatalogId = catalogId;
            PartId = categoryId;
            Name = name;
            IsDefault = isDefault;
        }

        public Guid Id { get; }
        public Guid CatalogId { get; }
        public Guid PartId { get; }
        public string Name { get; }
        public bool IsDefault { get; }

        public PartPictureInfoRaw ToRaw()
        {
            return new PartPictureInfoRaw
            {
                Id = Id.ToString(),
                CatalogId = CatalogId.ToString(),
                PartId = PartId.ToString(),
                Name = Name,
                IsDefault = IsDefault
            };
        }

        /// <summary>
        /// The bytes are not kept on this object, so callers pass them in on each call; only Id and
        /// Name reach the JSON with them.
        /// </summary>
        public string ToJson(byte[] content)
        {
            return PartPictureJson.ToJson(this, content);
        }
    }
}

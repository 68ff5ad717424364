/*
 * Metadata for a part picture; the image bytes are not held here and are passed in only to ToJson.
 */
using Velvivio.Model.Catalog.Raw;

namespace Velvivio.Model.Part
{
    public interface IPartPictureInfo
    {
        System.Guid Id { get; }
        System.Guid CatalogId { get; }
        System.Guid PartId { get; }
        string Name { get; }
        bool IsDefault { get; }

        PartPictureInfoRaw ToRaw();
        string ToJson(byte[] content);
    }
}

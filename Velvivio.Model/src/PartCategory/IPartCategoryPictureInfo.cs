/*
 * Metadata for a category picture, shaped like the part picture contract but keyed on CategoryId;
 * the bytes reach only ToJson.
 */
using Velvivio.Model.Catalog.Raw;

namespace Velvivio.Model.PartCategory
{
    public interface IPartCategoryPictureInfo
    {
        System.Guid Id { get; }
        System.Guid CatalogId { get; }
        System.Guid CategoryId { get; }
        string Name { get; }
        bool IsDefault { get; }

        PartCategoryPictureInfoRaw ToRaw();
        string ToJson(byte[] content);
    }
}

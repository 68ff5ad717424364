/*
 * Read-only contract for a catalog part: identifiers, codes, descriptive texts, prices and notes.
 */
using System;

namespace Velvivio.Model.Part
{
    public interface IPart
    {
        Guid Id { get; }
        Guid CatalogId { get; }
        /// <summary>
        /// Nullable, unlike CatalogId, so a part can exist without a category.
        /// </summary>
        Guid? CategoryId { get; }
        string BarCode { get; }
        string Reference { get; }
        string Manufacturer { get; }
        string ManufacturerReference { get; }
        string Designation { get; }
        string TechnicalDesignation { get; }
        float BuyingPrice { get; }
        float PublicPrice { get; }
        float EcoTax { get; }
        string Notes { get; }
        string ExternalId { get; }
    }
}

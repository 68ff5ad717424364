/*
 * Holds one catalog part as an immutable value: the constructor copies its fourteen arguments into
 * get-only properties, and nothing changes after construction. Prices and eco tax are floats here,
 * while PartRaw keeps them as strings, so any parsing happens before this constructor is called.
 */
using System;

namespace Velvivio.Model.Part
{
    public class PartModel : IPart
    {
        /// <summary>
        /// The argument order differs from the property order (manufacturerReference comes before
        /// manufacturer), so callers must follow this parameter list, not the property list.
        /// </summary>
        public PartModel(
            Guid id,
            Guid catalogId,
            Guid? categoryId,
            string barCode,
            string reference,
            string manufacturerReference,
            string manufacturer,
            string designation,
            string technicalDesignation,
            float buyingPrice,
            float publicPrice,
            float ecoTax,
            string notes,
            string externalId)
        {
            Id = id;
            CatalogId = catalogId;
            CategoryId = categoryId;
            BarCode = barCode;
            Reference = reference;
            ManufacturerReference = manufacturerReference;
            Manufacturer = manufacturer;
            Designation = designation;
            TechnicalDesignation = technicalDesignation;
            BuyingPrice = buyingPrice;
            PublicPrice = publicPrice;
            EcoTax = ecoTax;
            Notes = notes;
            ExternalId = externalId;
        }

        public Guid Id { get; }
        public Guid CatalogId { get; }
        /// <summary>
        /// Nullable, so a part may carry no category id, whereas CatalogId always holds a Guid
        /// value.
        /// </summary>
        public Guid? CategoryId { get; }
        public string BarCode { get; }
        public string Reference { get; }
        public string Manufacturer { get; }
        public string ManufacturerReference { get; }
        public string Designation { get; }
        public string TechnicalDesignation { get; }
        public float BuyingPrice { get; }
        public float PublicPrice { get; }
        public float EcoTax { get; }
        public string Notes { get; }
        public string ExternalId { get; }
    }
}

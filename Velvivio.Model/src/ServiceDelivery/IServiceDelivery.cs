/*
 * Read-only service delivery with a description, a VAT rate and a price.
 */
using System;

namespace Velvivio.Model.ServiceDelivery
{
    public interface IServiceDelivery
    {
        Guid ServiceDeliveryId { get; }
        string Description { get; }
        float Vat { get; }
        float Price { get; }
    }
}

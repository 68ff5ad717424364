/*
 * Read-only labor price with a description, VAT and price, plus a general default flag and a
 * default flag for the connected user.
 */
using System;

namespace Velvivio.Model.LaborPrice
{
    public interface ILaborPrice
    {
        Guid LaborPriceId { get; }
        string Description { get; }
        float Vat { get; }
        float Price { get; }
        bool IsDefault { get; }
        bool IsDefaultForConnectedUser { get; }
    }
}

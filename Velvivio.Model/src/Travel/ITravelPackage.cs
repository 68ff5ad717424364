/*
 * Read-only travel package; Distance is nullable, so a package can have none.
 */
using System;

namespace Velvivio.Model.Travel
{
    public interface ITravelPackage
    {
        Guid TravelPackageId { get; }
        string Description { get; }
        int? Distance { get; }
        float Vat { get; }
        float Price { get; }
    }
}

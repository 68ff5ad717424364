/*
 * Read-only travel settings: the starting-point choice and an address.
 */
using Velvivio.Model.Travel.StartingPoint;
using Velvivio.Toolkit.Attributes;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.Model.Travel
{
    public interface ITravelOptions
    {
        StartingPointEnum StartingPoint { get; }
        Global.IAddress Address { get; }
    }
}

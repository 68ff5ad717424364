/*
 * A customer as attached to an intervention: base data plus one address, a location and
 * GetFullName.
 */
using Velvivio.Model.Global;

namespace Velvivio.Model.Customer
{
    public interface ICustomerIntervention : ICustomerBase, ICustomerContact, ICustomerPhone
    {
        IAddress Address { get; }

        ILocation Location { get; }

        string GetFullName();
    }
}

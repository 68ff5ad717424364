/*
 * The full customer record built on ICustomerBase. It has separate intervention and billing
 * addresses with a UseBillingAddress flag, tenant links and a settable InterventionPlaceLocation.
 * ToCustomerIntervention narrows it to ICustomerIntervention.
 */
using Velvivio.Model.Customer.Raw;
using Velvivio.Model.Global;

namespace Velvivio.Model.Customer
{
    public interface ICustomerInfo : ICustomerBase, ICustomerContact, ICustomerPhone
    {
        bool Owner { get; }

        string Notes { get; }

        IAddress InterventionAddress { get; }

        IAddress BillingAddress { get; }

        bool UseBillingAddress { get; }

        ILocation InterventionPlaceLocation { get; set; }

        bool HasTenants { get; }
        
        ITenantInfo TenantOf { get; }

        ICustomerIntervention ToCustomerIntervention();

        string ToJson();

        CustomerInfoRaw ToRaw();
    }
}

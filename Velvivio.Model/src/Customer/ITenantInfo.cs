/*
 * A tenant's names with its intervention and billing addresses. ICustomerInfo.TenantOf reaches it,
 * and it converts to TenantInfoRaw.
 */
using Velvivio.Model.Customer.Raw;
using Velvivio.Model.Global;

namespace Velvivio.Model.Customer
{
    public interface ITenantInfo
    {
        string CompanyName { get; }

        string LastName { get; }

        string FirstName { get; }

        IAddress InterventionAddress { get; }

        IAddress BillingAddress { get; }

        TenantInfoRaw ToRaw();
    }
}

/*
 * Holds the tenant linked to a customer: company name, names, and intervention and billing
 * addresses. The raw constructor trims names and rebuilds addresses through Address.FromRaw, and
 * ToRaw turns them back into raw form. FromRaw wraps the raw constructor so that null input yields
 * null.
 */
using Velvivio.Model.Customer.Raw;
using Velvivio.Model.Global;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.Model.Customer
{
    public class TenantInfo : ITenantInfo
    {
        /// <summary>
        /// The raw record must be non-null, since its members are read directly.
        /// </summary>
        public TenantInfo(TenantInfoRaw tenantInfo)
        {
            CompanyName = tenantInfo.CompanyName.TryTrim();
            LastName = tenantInfo.LastName.TryTrim();
            FirstName = tenantInfo.FirstName.TryTrim();
            InterventionAddress = Address.FromRaw(tenantInfo.InterventionAddress);
            BillingAddress = Address.FromRaw(tenantInfo.BillingAddress);
        }

        /// <summary>
        /// Stores the values exactly as given, without trimming.
        /// </summary>
        public TenantInfo(string companyName, string lastname, string firstname, 
            IAddress interventionAddress, IAddress billingAddress)
        {
            CompanyName = companyName;
            LastName = lastname;
            FirstName = firstname;
            InterventionAddress = interventionAddress;
            BillingAddress = billingAddress;
        }

        public string CompanyName { get; }
        public string LastName { get; }
        public string FirstName { get; }
        public IAddress InterventionAddress { get; }
        public IAddress BillingAddress { get; }

        /// <summary>
        /// Both addresses are dereferenced, so they must be non-null.
        /// </summary>
        public TenantInfoRaw ToRaw()
        {
            return new TenantInfoRaw
            {
                CompanyName = CompanyName,
                FirstName = FirstName,
                LastName = LastName,
                BillingAddress = BillingAddress.ToRaw(),
                InterventionAddress = InterventionAddress.ToRaw()
            };
        }

        /// <summary>
        /// A null raw tenant maps to null; otherwise the trimming raw constructor is used.
        /// </summary>
        public static ITenantInfo? FromRaw(TenantInfoRaw? tenantInfo)
        {
            return tenantInfo != null ? new TenantInfo(tenantInfo) : null;
        }
    }
}

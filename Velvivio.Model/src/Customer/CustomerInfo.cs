/*
 * Holds the full customer record: owner flag, notes, billing and intervention addresses,
 * intervention location, and tenant links. The constructor stores every argument as given, without
 * trimming or checks. ToCustomerIntervention projects the record onto the lighter
 * CustomerIntervention, using the intervention address. ToJson picks a JSON shape by customer
 * type. ToRaw flattens the record into CustomerInfoRaw, storing nested objects as JSON strings.
 */
using System;
using Velvivio.Model.Customer.Civility;
using Velvivio.Model.Customer.Json;
using Velvivio.Model.Customer.Raw;
using Velvivio.Model.Customer.Type;
using Velvivio.Model.Global;
using Velvivio.Model.Phone;
using Newtonsoft.Json;

// ReSharper disable IdentifierTypo
// ReSharper disable InconsistentNaming

namespace Velvivio.Model.Customer
{
    public class CustomerInfo : CustomerBase, ICustomerInfo
    {
        #region Constructors

        public CustomerInfo(
            Guid id, string externalId,
            CustomerTypeEnum type, string companyName, bool owner,
            CustomerCivilityEnum civility, string firstName, string lastName,
            string email, string notes, bool isBlocked,
            IPhoneNumber mobilePhone, string mobilePhoneCountryCode,
            IPhoneNumber homePhone, string homePhoneCountryCode,
            IAddress interventionAddress, IAddress billingAddress, ILocation interventionPlaceLocation,
            bool hasTenants, ITenantInfo tenantOf)
        {
            Id = id;
            ExternalId = externalId;
            Type = type;
            CompanyName = companyName;
            Owner = owner;
            Civility = civility;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            Notes = notes;
            MobilePhone = mobilePhone;
            MobilePhoneCountryCode = mobilePhoneCountryCode;
            HomePhone = homePhone;
            HomePhoneCountryCode = homePhoneCountryCode;
            InterventionAddress = interventionAddress;
            BillingAddress = billingAddress;
            InterventionPlaceLocation = interventionPlaceLocation;
            HasTenants = hasTenants;
            IsBlocked = isBlocked;
            TenantOf = tenantOf;
        }


        #endregion

        #region Properties

        public bool Owner { get; }

        public string Notes { get; }

        public IAddress BillingAddress { get; }

        public IAddress InterventionAddress { get; }

        /// <summary>
        /// True when the two addresses match on street, postal code, city and country code, using
        /// ordinal string equality, where two nulls count as equal. Both addresses must be non-null
        /// or this throws.
        /// </summary>
        public bool UseBillingAddress =>
            BillingAddress.Street == InterventionAddress.Street
            && BillingAddress.PostalCode == InterventionAddress.PostalCode
            && BillingAddress.City == InterventionAddress.City
            && BillingAddress.CountryCode == InterventionAddress.CountryCode;

        /// <summary>
        /// The only settable property here, and it may be null; ToRaw guards it with a
        /// null-conditional.
        /// </summary>
        public ILocation InterventionPlaceLocation { get; set; }

        public bool HasTenants { get; }

        public ITenantInfo TenantOf { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Owner, notes, billing address and tenant data are dropped. The phone country codes are
        /// not passed, so the returned intervention's HomePhoneCountryCode and
        /// MobilePhoneCountryCode stay null.
        /// </summary>
        public ICustomerIntervention ToCustomerIntervention()
        {
            return new CustomerIntervention(
                Id, ExternalId, Type, CompanyName,
                Civility, FirstName, LastName,
                MobilePhone, HomePhone, Email,
                IsBlocked, InterventionAddress, InterventionPlaceLocation);
        }

        /// <summary>
        /// Only Company uses the company JSON shape; Regular, Unknown and any other value use the
        /// regular shape.
        /// </summary>
        public string ToJson()
        {
            switch (Type)
            {
                case CustomerTypeEnum.Company:
                    return CustomerCompanyJson.ToJson(this);

                case CustomerTypeEnum.Regular:
                case CustomerTypeEnum.Unknown:
                default:
                    return CustomerRegularJson.ToJson(this);
            }
        }

        /// <summary>
        /// BillingAddress, InterventionAddress, HomePhone and MobilePhone are dereferenced and must
        /// be non-null. A null location or tenant becomes the JSON text "null", because
        /// SerializeObject is given null.
        /// </summary>
        public CustomerInfoRaw ToRaw()
        {
            return new CustomerInfoRaw
            {
                Id = Id.ToString(),
                ExternalId = ExternalId,
                Owner = Owner,
                Type = Type.AsString(),
                CompanyName = CompanyName,
                CivilityEncoded = Civility.AsString(),
                FirstName = FirstName,
                LastName = LastName,
                BillingAddress = JsonConvert.SerializeObject(BillingAddress.ToRaw()),
                InterventionAddress = JsonConvert.SerializeObject(InterventionAddress.ToRaw()),
                InterventionPlaceLocation = JsonConvert.SerializeObject(InterventionPlaceLocation?.ToRaw()),
                HasTenants = HasTenants,
                TenantOf = JsonConvert.SerializeObject(TenantOf?.ToRaw()),
                Email = Email,
                HomePhone = HomePhone.PhoneNumber,
                HomePhoneCountryCode = HomePhoneCountryCode,
                MobilePhone = MobilePhone.PhoneNumber,
                MobilePhoneCountryCode = MobilePhoneCountryCode,
                Notes = Notes,
                IsBlocked = IsBlocked,
            };
        }

        #endregion
    }
}

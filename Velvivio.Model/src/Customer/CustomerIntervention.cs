/*
 * Represents the customer as attached to an intervention: identity, names, phones, email and
 * blocked flag, plus one address and location. The constructor takes no phone country codes, so
 * both stay null on instances built here.
 */
using System;
using Velvivio.Model.Customer.Civility;
using Velvivio.Model.Customer.Type;
using Velvivio.Model.Global;
using Velvivio.Model.Phone;
using Velvivio.Toolkit.Extensions;
// ReSharper disable IdentifierTypo

namespace Velvivio.Model.Customer
{
    public class CustomerIntervention : CustomerBase, ICustomerIntervention
    {
        public CustomerIntervention(Guid customerId, string externalId,
            CustomerTypeEnum type, string companyName, CustomerCivilityEnum civility, 
            string firstName, string lastName, 
            IPhoneNumber mobilePhone, IPhoneNumber homePhone,  
            string email, bool isBlocked,
            IAddress address, ILocation location)
        {
            Id = customerId;
            ExternalId = externalId;
            Type = type;
            CompanyName = companyName;
            Civility = civility;
            FirstName = firstName;
            LastName = lastName;
            MobilePhone = mobilePhone;
            HomePhone = homePhone;
            Email = email;
            Address = address;
            Location = location;
            IsBlocked = isBlocked;
        }

        public IAddress Address { get; }

        public ILocation Location { get; }

        /// <summary>
        /// Unlike the base ReadableName, this ignores the customer type and company name and always
        /// uses the person's names. When both names are blank it returns "" even if a civility is
        /// set, so a civility never appears alone. Last "Doe" and first "" give "Doe", with the
        /// friendly civility name prefixed unless civility is NotSpecified.
        /// </summary>
        public string GetFullName()
        {
            var name = $"{LastName} {FirstName}".Trim();
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            return Civility is CustomerCivilityEnum.NotSpecified
                ? name
                : $"{Civility.GetFriendlyName()} {name}".Trim();
        }
    }
}

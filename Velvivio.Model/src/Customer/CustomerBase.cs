/*
 * Abstract bases for customer models. CustomerContactBase holds the type, company name, civility
 * and names, and derives a display name and a sort name from them. CustomerBase adds identity,
 * email, the blocked flag and phones. Setters are protected, so only subclass constructors fill
 * these values.
 */
using System;
using Velvivio.Model.Customer.Civility;
using Velvivio.Model.Customer.Type;
using Velvivio.Model.Phone;
using Velvivio.Toolkit.Extensions;
// ReSharper disable IdentifierTypo

namespace Velvivio.Model.Customer
{

    public abstract class CustomerBase : CustomerContactBase
    {
        public Guid Id { get; protected set; }

        public string ExternalId { get; protected set; }

        public string Email { get; protected set; }

        public bool IsBlocked { get; protected set; }

        public IPhoneNumber HomePhone { get; protected set; }

        public string HomePhoneCountryCode { get; protected set; }

        public IPhoneNumber MobilePhone { get; protected set; }
        
        public string MobilePhoneCountryCode { get; protected set; }
    }

    public abstract class CustomerContactBase
    {
        public CustomerTypeEnum Type { get; protected set; }

        public string CompanyName { get; protected set; }

        public CustomerCivilityEnum Civility { get; protected set; }

        public string FirstName { get; protected set; }

        public string LastName { get; protected set; }

        public string ReadableName => GetName(true);

        public string SortableName => GetName(false);

        /// <summary>
        /// Company customers use their trimmed company name when it is not blank, and otherwise the
        /// person's name. Regular customers always use the person's name. Unknown and any other
        /// type give an empty string, so such customers have neither a readable name nor a sortable
        /// name.
        /// </summary>
        private string GetName(bool addCivility)
        {
            switch (Type)
            {
                case CustomerTypeEnum.Company:
                    return !string.IsNullOrEmpty(CompanyName.TryTrim())
                        ? CompanyName.TryTrim()
                        : GetReadableContact(addCivility).TryTrim();

                case CustomerTypeEnum.Regular:
                    return GetReadableContact(addCivility).TryTrim();

                case CustomerTypeEnum.Unknown:
                default:
                    return string.Empty;
            }
        }
        
        /// <summary>
        /// SortableName passes false, so it is always "LastName FirstName" without civility,
        /// letting lists order by last name first. A NotSpecified civility is omitted even when
        /// addCivility is true.
        /// </summary>
        private string GetReadableContact(bool addCivility)
        {
            if(Civility is CustomerCivilityEnum.NotSpecified)
                return $"{LastName} {FirstName}";
            return addCivility
                ?$"{Civility.GetFriendlyName()} {LastName} {FirstName}"
                :$"{LastName} {FirstName}";
        }
    }
}

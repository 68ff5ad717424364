/*
 * Builds the contact shown for a customer from one of three sources: a raw stored record, a
 * customer intervention, or a customer merged with a raw record. In the merge, the raw record's
 * phones and email win unless they are blank. The two raw-based constructors chain to a private
 * constructor that sets civility, names and address, then fill phones and email themselves.
 * ReadableName and ToRaw read the same private civility and name fields. ToRaw writes them back
 * into a ContactRaw.
 */
using Velvivio.Model.Customer.Civility;
using Velvivio.Model.Customer.Raw;
using Velvivio.Model.Customer.Type;
using Velvivio.Model.Global;
using Velvivio.Model.Phone;
using Velvivio.Toolkit.Extensions;
// ReSharper disable IdentifierTypo

namespace Velvivio.Model.Customer
{
    public class Contact : IContact
    {
        /// <summary>
        /// Civility is decoded from its stored string, names are trimmed and the address is rebuilt
        /// through Global.Address.FromRaw. Location is never assigned on this path, so it stays
        /// null for contacts built from raw data.
        /// </summary>
        public Contact(ContactRaw contact) : this(
            CustomerCivilityHelper.ToEnum(contact.CivilityEncoded),
            contact.Lastname.TryTrim(),
            contact.Firstname.TryTrim(),
            Global.Address.FromRaw(contact.Address))
        {
            HomePhoneNumber = new HomePhoneNumber(contact.HomePhoneNumber);
            HomePhoneCountryCode = contact.HomePhoneCountryCode;
            MobilePhoneNumber = new MobilePhoneNumber(contact.MobilePhoneNumber);
            MobilePhoneCountryCode = contact.MobilePhoneCountryCode;
            Email = contact.Email.TryTrim();
        }
        
        /// <summary>
        /// Copies an intervention's customer into a contact, choosing the displayed name by
        /// customer type.
        /// </summary>
        public Contact(ICustomerIntervention customer)
        {
            switch (customer.Type)
            {
                case CustomerTypeEnum.Company:
                    // A company with a blank name falls back to the person's civility and names,
                    // like a regular customer.
                    if (string.IsNullOrEmpty(customer.CompanyName.TryTrim()))
                    {
                        Civility = customer.Civility;
                        LastName = customer.LastName.TryTrim();
                        FirstName = customer.FirstName.TryTrim();
                    }
                    else
                    {
                        // Civility is forced to NotSpecified, so ReadableName shows only the
                        // company name. For example, CompanyName " Blue Tiles " gives LastName
                        // "Blue Tiles", FirstName "" and ReadableName "Blue Tiles".
                        Civility = CustomerCivilityEnum.NotSpecified;
                        LastName = customer.CompanyName.TryTrim();
                        FirstName = string.Empty;
                    }
                    break;
                
                case CustomerTypeEnum.Regular:
                // Unknown and any other type value take the same path as Regular.
                default:
                    Civility = customer.Civility;
                    LastName = customer.LastName.TryTrim();
                    FirstName = customer.FirstName.TryTrim();
                    break;
            }

            Address = customer.Address;
            Location = customer.Location;
            HomePhoneNumber = customer.HomePhone;
            HomePhoneCountryCode = customer.HomePhoneCountryCode;
            MobilePhoneNumber = customer.MobilePhone;
            MobilePhoneCountryCode = customer.MobilePhoneCountryCode;
            Email = customer.Email.TryTrim();
        }

        /// <summary>
        /// Name, civility and address always come from the raw record; only phones and email can
        /// fall back to the customer. Location is not assigned here either.
        /// </summary>
        public Contact(ICustomerBase customer, ContactRaw contact) : this(
            CustomerCivilityHelper.ToEnum(contact.CivilityEncoded),
            contact.Lastname.TryTrim(),
            contact.Firstname.TryTrim(),
            Global.Address.FromRaw(contact.Address))
        {
            // The phones are chosen as a pair. The customer's phones are used only when both raw
            // numbers are blank. If the raw home number is "" and the raw mobile is "0600", the
            // raw pair is kept, and the home number is built from "" rather than taken from the
            // customer.
            if (string.IsNullOrEmpty(contact.HomePhoneNumber.TryTrim())
                && string.IsNullOrEmpty(contact.MobilePhoneNumber.TryTrim())
            )
            {
                HomePhoneNumber = customer.HomePhone;
                HomePhoneCountryCode = customer.HomePhoneCountryCode;
                MobilePhoneNumber = customer.MobilePhone;
                MobilePhoneCountryCode = customer.MobilePhoneCountryCode;
            }
            else
            {
                HomePhoneNumber = new HomePhoneNumber(contact.HomePhoneNumber);
                HomePhoneCountryCode = contact.HomePhoneCountryCode;
                MobilePhoneNumber = new MobilePhoneNumber(contact.MobilePhoneNumber);
                MobilePhoneCountryCode = contact.MobilePhoneCountryCode;
            }

            // A blank raw email falls back to the customer's trimmed email; otherwise the raw
            // email is used, trimmed.
            Email = string.IsNullOrEmpty(contact.Email.TryTrim()) ? customer.Email.TryTrim() : contact.Email.TryTrim();
        }

        /// <summary>
        /// Sets only the fields shared by both raw-based constructors; the callers assign phones
        /// and email afterwards.
        /// </summary>
        private Contact(CustomerCivilityEnum civility, string lastName, string firstName, IAddress address)
        {
            Civility = civility;
            LastName = lastName;
            FirstName = firstName;
            Address = address;
        }

        private CustomerCivilityEnum Civility { get; }

        private string LastName { get; }

        private string FirstName { get; }


        public IAddress Address { get; }
        public ILocation Location { get; }
        public IPhoneNumber HomePhoneNumber { get; }
        public string HomePhoneCountryCode { get; }
        public IPhoneNumber MobilePhoneNumber { get; }
        public string MobilePhoneCountryCode { get; }
        public string Email { get; }

        /// <summary>
        /// Trim drops the trailing space left when FirstName is empty, so "Blue Tiles " becomes
        /// "Blue Tiles". A NotSpecified civility contributes no text.
        /// </summary>
        public string ReadableName
        {
            get
            {
                return Civility is CustomerCivilityEnum.NotSpecified
                    ? $"{LastName} {FirstName}".Trim()
                    : $"{Civility.GetFriendlyName()} {LastName} {FirstName}".Trim();
            }
        }

        /// <summary>
        /// Address and both phone numbers are dereferenced, so they must be non-null. Location has
        /// no slot in ContactRaw and is lost on the way out.
        /// </summary>
        public ContactRaw ToRaw()
        {
            return new ContactRaw
            {
                CivilityEncoded = Civility.AsString(),
                Lastname = LastName,
                Firstname = FirstName,
                Address = new Model.Raw.AddressRaw
                {
                    ZipCode = Address.PostalCode,
                    City = Address.City,
                    Address = Address.Street,
                    CountryCode = Address.CountryCode,
                },
                HomePhoneNumber = HomePhoneNumber.PhoneNumber,
                HomePhoneCountryCode = HomePhoneCountryCode,
                MobilePhoneNumber = MobilePhoneNumber.PhoneNumber,
                MobilePhoneCountryCode = MobilePhoneCountryCode,
                Email = Email,
            };
        }
    }
}

/*
 * Editable customer form contract. Initialize fills it from a customer plus a default country
 * code, Validate rechecks the fields, and ToCustomerInfo builds the model back from the form.
 * Bound fields are exposed as strings or selected indexes, several with a matching Color
 * background property, while CanSave reports whether the form can be saved.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Velvivio.Model.Customer;
using Velvivio.Model.Phone;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Customer
{
	public interface ICustomerInfoViewModel
	{
		void Initialize(ICustomerInfo customer, string defaultCountryCode);

		/// <summary>
		/// CallerMemberName fills in the caller's name automatically, so a property setter that
		/// calls Validate with no argument passes its own property name.
		/// </summary>
		void Validate([CallerMemberName] string callerPropertyName = "");

		void SetBillingAddressForInterventionAddress();

		ICustomerInfo ToCustomerInfo();

		bool IsEditing { get; set; }

		bool CanSave { get; }

		bool UseBillingAddress { get; set; }

		bool IsCompany { get; }

		int CustomerTypeSelectedIndex { get; set; }

		string CompanyName { get; set; }

		bool Owner { get; set; }

		int CivilitySelectedIndex { get; set; }

		string FirstName { get; set; }

		string LastName { get; set; }

		string Email { get; set; }

		string Notes { get; set; }

		string MobilePhone { get; set; }

		string MobilePhoneCountryCode { get; set; }

		string HomePhone { get; set; }

		string HomePhoneCountryCode { get; set; }

		string InterventionStreet { get; set; }

		string InterventionPostalCode { get; set; }

		string InterventionCity { get; set; }

		string InterventionCountryCode { get; set; }

		string BillingStreet { get; set; }

		string BillingPostalCode { get; set; }

		string BillingCity { get; set; }

		string BillingCountryCode { get; set; }

		IList<IPhoneNumber> PhoneNumbers { get; }

		bool HasTenants { get; }

		ITenantInfo TenantOf { get; }

		/// <summary>
		/// These use Xamarin.Forms Color, so views can bind field backgrounds to them directly.
		/// </summary>
		Color CompanyNameBackgroundColor { get; }

		Color LastNameBackgroundColor { get; }

		Color BillingPostalCodeBackgroundColor { get; }

		Color BillingCityBackgroundColor { get; }

		Color InterventionPostalCodeBackgroundColor { get; }

		Color InterventionCityBackgroundColor { get; }

		Color HomePhoneNumberBackgroundColor { get; }

		Color MobilePhoneNumberBackgroundColor { get; }
	}
}

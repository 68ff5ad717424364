/*
 * Drives the app's customer card view model, customer service and equipment card view model in
 * process, each resolved from Resolver inside TestApp.OnMain, which hands back the value its
 * delegate's task yields. The Collection attribute puts the class in the InProcessApp xUnit
 * collection, so its tests never run in parallel with the others in that collection. Tests that
 * reach the SQLite cache call Started first. The equipment test reads its outcome from the
 * snackbars the command shows, through a static event it subscribes to and must remove again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Customer;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Customer;
using Velvivio.Model.Customer.Civility;
using Velvivio.Model.Customer.Type;
using Velvivio.Model.Global;
using Velvivio.Model.Phone;
using Velvivio.Service.Customer;
using Velvivio.Toolkit.Ioc;
using Velvivio.ViewModel.Customer.Equipment;
using Velvivio.ViewModel.Customer.Factory;
using Xamarin.CommunityToolkit.Extensions;
using Xunit;

namespace Velvivio.Tests
{
    /// <summary>
    /// The rules the customer jobs rest on, through the app's own classes: what a customer card
    /// needs before it is saved, what counts as a duplicate customer, and the equipment card's
    /// checks before an equipment is created.
    /// </summary>
    [Collection(InProcessApp.Name)]
    public class CustomerRuleTests
    {
        /// <summary>
        /// Builds a complete customer with a mobile, a home phone, and the same address for billing
        /// and intervention. Only the id, last name, zip code and city vary, so the duplicate test
        /// can change one of them at a time.
        /// </summary>
        private static CustomerInfo Customer(Guid id, string lastName, string zipCode, string city) =>
            new CustomerInfo(id, string.Empty, CustomerTypeEnum.Regular, string.Empty, true, CustomerCivilityEnum.Mrs, "Claire", lastName,
                string.Empty, string.Empty, false, new MobilePhoneNumber("06 45 12 78 90"), "FR", new HomePhoneNumber("04 78 60 12 34"), "FR",
                new Address("12 rue des Lilas", zipCode, city, "FR"), new Address("12 rue des Lilas", zipCode, city, "FR"), null, false, null);

        /// <summary>The app started, with the SQLite cache its login page opens when it first appears.</summary>
        private static void Started()
            => TestApp.OnMain(async () =>
            {
                // Polls up to 600 times, 100 ms apart, so it waits about 60 seconds. It returns
                // true either way, so Started itself never fails, and a cache that is still not
                // ready shows up only in the later steps.
                for (var i = 0; i < 600 && !Resolver.Resolve<ISQLiteCache>().IsInitialized; i++)
                    await Task.Delay(100);
                return true;
            });

        /// <summary>
        /// Each row takes one thing away from a complete card. A missing mobile alone still saves,
        /// because the home phone remains; emptying both phones is refused. A four-digit billing
        /// zip code ("6900") and 4097 characters of notes are refused.
        /// </summary>
        [Theory]
        [InlineData("nothing", true)]
        [InlineData("last name", false)]
        [InlineData("company name", false)]
        [InlineData("billing zip code", false)]
        [InlineData("intervention city", false)]
        [InlineData("both phones", false)]
        [InlineData("mobile phone", true)]
        [InlineData("home phone is a mobile", false)]
        [InlineData("notes too long", false)]
        public void CustomerCardIsSavedOnlyWhenComplete(string missing, bool canSave)
        {
            var result = TestApp.OnMain(() =>
            {
                var card = Resolver.Resolve<ICustomerInfoViewModelFactory>().CreateViewModel();
                card.Initialize(Customer(Guid.NewGuid(), "Fontaine", "69003", "Lyon"), "fr");
                // Turned off before the edits, so the intervention address is checked as its own
                // fields when the "intervention city" row empties InterventionCity.
                card.UseBillingAddress = false;
                switch (missing)
                {
                    case "last name": card.LastName = " "; break;
                    // Index 0 is the customer type whose row expects a refusal for the company
                    // name, which the built customer leaves empty.
                    case "company name": card.CustomerTypeSelectedIndex = 0; break;
                    case "billing zip code": card.BillingPostalCode = "6900"; break;
                    case "intervention city": card.InterventionCity = ""; break;
                    // The "home phone is a mobile" row shows that a mobile-format number typed
                    // into the home phone field is refused as well.
                    case "both phones": card.MobilePhone = ""; card.HomePhone = ""; break;
                    case "mobile phone": card.MobilePhone = ""; break;
                    case "home phone is a mobile": card.HomePhone = "06 12 34 56 78"; break;
                    case "notes too long": card.Notes = new string('a', 4097); break;
                }
                // CanSave is read right after the setters, with no await, so the card must update
                // it as each property is set.
                return Task.FromResult(card.CanSave);
            });

            Assert.Equal(canSave, result);
        }

        [Fact]
        public async Task DuplicateIsTheSameNameAtTheSameBillingPlaceButNeverItself()
        {
            // Needed here because the customer cache inserted into below sits on the SQLite cache
            // that the login page opens.
            Started();
            var known = Customer(Guid.NewGuid(), "Lemarchand", "69002", "Lyon");
            await Resolver.Resolve<ICustomerCache>().Insert(known.ToRaw());
            var customers = Resolver.Resolve<ICustomerService>();

            // Differs from the stored customer only by its id and by letter case in the last name
            // and city, yet it counts as a duplicate. Matching therefore ignores case.
            Assert.True(await customers.IsExist(Customer(Guid.NewGuid(), "LEMARCHAND", "69002", "lyon")));
            // The same customer, with the same id, is never its own duplicate.
            Assert.False(await customers.IsExist(known));
            // The same name under another billing zip code, 69003 instead of 69002, is not a
            // duplicate, and neither is a one-letter change in the name on the next line.
            Assert.False(await customers.IsExist(Customer(Guid.NewGuid(), "Lemarchand", "69003", "Lyon")));
            Assert.False(await customers.IsExist(Customer(Guid.NewGuid(), "Lemarchant", "69002", "Lyon")));
        }

        /// <summary>
        /// A month without a year, a day without a month, month 13 and year 2999 are all refused as
        /// the installation date; "12" is refused as the support phone. The complete row expects
        /// only a message ending in "create equipment", whether the server takes it or not.
        /// </summary>
        [Theory]
        [InlineData("", "", "", "", "", "Complete all form")]
        [InlineData("Chaudière", "", "5", "", "", "Invalid installation date")]
        [InlineData("Chaudière", "2020", "", "12", "", "Invalid installation date")]
        [InlineData("Chaudière", "2020", "13", "", "", "Invalid installation date")]
        [InlineData("Chaudière", "2999", "", "", "", "Invalid installation date")]
        [InlineData("Chaudière", "2020", "", "", "12", "Invalid phone")]
        [InlineData("Chaudière", "2020", "6", "", "09 69 32 05 26", "create equipment")]
        public void EquipmentCardChecksBeforeCreating(string name, string year, string month, string day, string supportPhone, string message)
        {
            // Filled under a lock because the event may fire on a thread other than the test's.
            var shown = new List<string>();
            var done = new TaskCompletionSource<bool>();
            void Listen(object sender, SnackBarEventArgs e)
            {
                lock (shown)
                    shown.Add(e.Message);
                // A complete form goes on to the server, which may take or refuse it.
                if (e.Message == message || e.Message.EndsWith(message, StringComparison.Ordinal))
                    done.TrySetResult(true);
            }
            Started();
            // Subscribed before the command runs so that no snackbar is missed. It is removed in
            // the finally block, because the static event would otherwise keep calling Listen in
            // later tests.
            VisualElementExtensions.SnackBarShown += Listen;
            try
            {
                TestApp.OnMain(async () =>
                {
                    var card = (CustomerEquipmentCardViewModel)Resolver.Resolve<ICustomerEquipmentCardViewModel>();
                    await card.Initialization(Guid.NewGuid(), null, true, false).PreInit();
                    card.Name = name;
                    card.InstallationDateYear = year;
                    card.InstallationDateMonth = month;
                    card.InstallationDateDay = day;
                    card.SupportPhone = supportPhone;
                    // Execute returns before the command's work may end, so the outcome is awaited
                    // below through done.
                    card.CreateEquipmentCommand.Execute(null);
                    return true;
                });

                // Waits at most 20 seconds. On failure, the message lists every snackbar seen.
                Assert.True(done.Task.Wait(TimeSpan.FromSeconds(20)), $"'{message}' was not shown ({string.Join(", ", shown)})");
                lock (shown)
                    Assert.DoesNotContain(shown, m => m != message && m is "Complete all form" or "Invalid installation date" or "Invalid phone");
            }
            finally
            {
                VisualElementExtensions.SnackBarShown -= Listen;
            }
        }
    }
}

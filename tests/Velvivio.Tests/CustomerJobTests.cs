/*
 * Each test drives the app on the host with a script of commands (tap, item, type, answer, pick,
 * locate, back), one per line, and then searches the text the session printed. Run puts every
 * script after HostSession.LogIn, so each test starts signed in, and ends it with quit. After cuts
 * that text from the echo of a given command, so an assertion sees only what followed it. Tests
 * that start a ServerProcess also read the server's copy back over HTTP to check what the app
 * sent.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Velvivio.Tests
{
    /// <summary>
    /// From the technician's log-in: creating interventions and events, events'
    /// comment and cancel, the calendar, the day's activity, and the customers (search, create, card,
    /// map, equipment, attachments, history).
    /// </summary>
    public class CustomerJobTests
    {
        /// <summary>
        /// MyCustomers opens the side menu and picks its fifth item, the customer list. Fontaine
        /// then opens that list's third row, whose card later asserts show as "Mrs Fontaine
        /// Claire".
        /// </summary>
        private const string MyCustomers = "tap menu\nitem MenuListView 5\n";
        private const string Fontaine = MyCustomers + "item CustomersListView 3\n";

        /// <summary>A picture of one pixel.</summary>
        private static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC");

        /// <summary>
        /// The script must not end with its own quit, because Run appends one after it. A test that
        /// passes a server shares it with every session it runs, so data saved in one session is
        /// there in the next.
        /// </summary>
        private static string Run(string script, ServerProcess server = null) => HostSession.Run(HostSession.LogIn + script + "quit\n", server);

        /// <summary>The text printed after the given command line.</summary>
        private static string After(string screen, string command)
        {
            // The command is searched with the "> " prompt before it, and the last match wins. In
            // CustomerCardEditedSavedAndCalled "tap EditButton" appears twice, so the text from
            // the second tap, the save, is returned. The match is on a prefix, so "tap Validate"
            // also matches a later "tap ValidateButton". The slice runs to the end of the session
            // and includes every later command's output.
            var at = screen.LastIndexOf("> " + command, StringComparison.Ordinal);
            // When the command never ran, the test fails with its name rather than on a Substring
            // of -1.
            Assert.True(at >= 0, $"'{command}' was not run");
            return screen.Substring(at);
        }

        [Fact]
        public void InterventionCreatedAndStartedOrOnlyCreated()
        {
            // The server is kept for the whole test so the created number can be checked on it
            // afterwards; using disposes it when the method returns.
            using var server = new ServerProcess();
            // Two interventions are created: one for the list's second customer, with a typed
            // request, whose appointment is started at once; then, after switching tabs, one for
            // the first customer that is only created.
            var screen = Run("tap Create\nanswer Action create intervention\nitem CustomersListView 2\n" +
                             "type CustomerRequestsEditor Four en panne\ntap Validate\nanswer Action start an appointment\n" +
                             "item tabs 2\ntap Create\nanswer Action create intervention\nitem CustomersListView 1\ntap Validate\nanswer Action nothing\n", server);

            // INT-0009 is expected as the number given to the first new intervention.
            var started = After(screen, "answer Action start an appointment");
            Assert.Contains("[snackbar] Intervention created", started);
            Assert.Contains("== PlanningWipView", started);
            Assert.Contains("Boulangerie Lemoine | INT-0009 | Entretien annuel", started);
            var created = After(screen, "answer Action nothing");
            Assert.Contains("[snackbar] Intervention created", created);
            Assert.Contains("== PlanningToScheduleView", created);
            Assert.Contains("Mr Bernard Hugo | INT-", created);
            // The server numbers it as the app does.
            using var http = server.SignedIn("lmartin", "Martin-2026");
            // A separate signed-in client reads the technician's interventions, so the number the
            // app showed must be the same one the server stored.
            Assert.Contains("\"display_id\":\"INT-0009\"", http.GetStringAsync("query/api/v6/mobile/interventions").Result);
        }

        [Fact]
        public void ScheduledInterventionReturnsToThePlanning()
        {
            // The invariant culture keeps the month-first, slash-separated form whatever the test
            // machine's culture is.
            var tomorrow = DateTime.Today.AddDays(1).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            var screen = Run("tap Create\nanswer Action create intervention\nitem CustomersListView 2\ntap Validate\nanswer Action schedule appointment\n" +
                             $"tap New appointment\ntype DatePicker#1 {tomorrow}\ntype TimePicker#1 09:00\ntype TimePicker#2 10:00\ntap Validate\ntap Next\n");

            // The last "tap Validate" is the appointment's, not the intervention's.
            var scheduled = After(screen, "tap Validate");
            Assert.Contains("[snackbar] Intervention created", scheduled);
            // The first screen header printed after validating must be PlanningTodoView; if no "==
            // " header follows, IndexOf returns -1 and Substring throws.
            Assert.StartsWith("== PlanningTodoView", scheduled.Substring(scheduled.IndexOf("== ", StringComparison.Ordinal)));
            Assert.Contains("Boulangerie Lemoine | INT-", After(screen, "tap Next"));
        }

        [Fact]
        public void EventCreatedOnAPickedDayShowsInThatDaysPlanning()
        {
            // An event of the picker's second type is created on the day chosen with Button#4,
            // from 09:00 to 11:00, and the planning is then reopened from the menu and moved on
            // with Next.
            var screen = Run("tap Create\nanswer Action create event\nitem EventTypePicker 2\ntap ValidateButton\ntap Next\ntap Button#4\n" +
                             "type TimePicker#1 09:00\ntype TimePicker#2 11:00\ntap Validate\ntap menu\nitem MenuListView 1\ntap Next\n");

            Assert.Contains("[snackbar] Event created", screen);
            // Only the text after the final Next is searched, so the event must be listed on that
            // day's planning.
            Assert.Contains("1. Formation | 09:00 - 11:00", After(screen, "tap Next"));
        }

        [Fact]
        public void EventCommentedThenCancelled()
        {
            // Four Next taps move the planning forward before the first scheduled task is opened
            // twice: once to comment it, once to cancel it.
            var screen = Run("tap Next\ntap Next\ntap Next\ntap Next\nitem ScheduledTasksList 1\nanswer Action comment event\n" +
                             "tap EditButton\ntype RichEditor Apporter le support\ntap EditButton\ntap CloseButton\n" +
                             "item ScheduledTasksList 1\nanswer Action cancel event\nanswer Yes\n");

            // The second EditButton tap leaves edit mode and saves the comment.
            Assert.Contains("[snackbar] Changes saved", After(screen, "tap EditButton"));
            Assert.Contains("Confirm cancel event", After(screen, "answer Action cancel event"));
            // Once the cancel is confirmed, the list for that day is empty.
            Assert.Contains("No intervention available", After(screen, "answer Yes"));
        }

        [Fact]
        public void CalendarShowsTheAppointmentsInEachViewAndOffersToAdd()
        {
            // The view mode is switched twice, the calendar is moved with Next and brought back
            // with Today, and a new appointment is then offered.
            var screen = Run("tap menu\nitem MenuListView 2\ntap ViewModeButton\ntap ViewModeButton\ntap Next\ntap Today\ntap New appointment\nanswer Action nothing\n");

            Assert.Contains("Agenda shows", After(screen, "item MenuListView 2"));
            Assert.Contains("13:30-15:00 Mrs Fontaine Claire", After(screen, "item MenuListView 2"));
            Assert.Contains("[Month]", After(screen, "tap Today"));
            Assert.Contains("1. Mr Bernard Hugo | 08:05 - 10:00", After(screen, "tap Today"));
            // Splitting on the Today echo keeps only what Next showed, where this appointment must
            // not appear.
            Assert.DoesNotContain("Mr Bernard Hugo | 08:05 - 10:00", After(screen, "tap Next").Split("> tap Today")[0]);
            Assert.Contains("Action create intervention", After(screen, "tap New appointment"));
            // Answering "nothing" closes the choice without any not-implemented message.
            Assert.DoesNotContain("Feature not yet implemented", After(screen, "answer Action nothing"));
        }

        [Fact]
        public void ActivityOfADayListsItsEndedAppointmentsAndTotal()
        {
            // The activity screen goes back four days, then the first activity's summary is
            // opened.
            var screen = Run("tap menu\nitem MenuListView 3\ntap Previous\ntap Previous\ntap Previous\ntap Previous\nitem Activities 1\nanswer Action summary\n");

            Assert.Contains("No intervention available", After(screen, "item MenuListView 3"));
            // The slice starts at the last Previous, so only the fourth day back is checked.
            var day = screen.Substring(screen.LastIndexOf("> tap Previous", StringComparison.Ordinal));
            // The one ended appointment runs from 13:10 to 14:25, so 75 minutes give the total of
            // 01 h 15.
            Assert.Contains("Total time spent : 01 h 15", day);
            Assert.Contains("Boulangerie Lemoine | INT-1004 | Entretien annuel | 13:10 - 14:25", day);
            // The summary is written into the rich editor as HTML with the figures in bold.
            Assert.Contains("RichEditor \"Total time spent : <b>01 h 15</b><br><br>Number appointments : <b>1</b>", After(screen, "answer Action summary"));
        }

        [Fact]
        public void CustomersFoundByNameAndCity()
        {
            var screen = Run(MyCustomers + "type CustomerSearch lemo\ntype CustomerSearch villeur\n");

            // The search runs half a second after the last key; the screen printed after typing shows it.
            var byName = After(screen, "type CustomerSearch lemo").Split("\n> ")[0];
            Assert.Contains("Number of results: 1", byName);
            Assert.Contains("Boulangerie Lemoine", byName);
            Assert.DoesNotContain("Bernard", byName);
            Assert.Contains("1. Mr Bernard Hugo", After(screen, "type CustomerSearch villeur"));
            Assert.DoesNotContain("Lemoine", After(screen, "type CustomerSearch villeur"));
        }

        [Fact]
        public void CustomerCreatedAfterTheFormIsCompleteAndSeenByAnotherPhone()
        {
            using var server = new ServerProcess();
            // The first CreateCustomerButton tap sends an empty form and is refused; the second
            // one follows the filled fields.
            var screen = Run(MyCustomers + "tap Create customer\ntap CreateCustomerButton\ntype FirstNameEntry Paul\ntype LastNameEntry Nouveau\n" +
                             "type BillingStreetEntry 3 rue Neuve\ntype BillingPostalCodeEntry 69002\ntype BillingCityEntry Lyon\n" +
                             "type MobilePhoneEntry 06 12 34 56 78\ntap CreateCustomerButton\n", server);
            // A second session on the same server plays another phone opening the customer list.
            var other = Run(MyCustomers, server);

            Assert.Contains("[snackbar] Complete all form", screen);
            // The last CreateCustomerButton tap is the one that succeeds.
            Assert.Contains("[snackbar] Able create customer", After(screen, "tap CreateCustomerButton"));
            Assert.Contains("Nouveau Paul | 3 rue Neuve | 69002 Lyon", other);
        }

        [Fact]
        public void CustomerCardEditedSavedAndCalled()
        {
            // EditButton toggles edit mode: the first tap unlocks the card, the second saves it.
            var screen = Run(Fontaine + "tap EditButton\ntap ContactHeader\ntype EmailEntry claire.f@exemple.fr\ntap EditButton\n" +
                             "tap CallButton\nanswer 06 45 12 78 90 (Mobile)\n");

            Assert.Contains("Label#1 \"Mrs Fontaine Claire\"", After(screen, "item CustomersListView 3"));
            Assert.Contains("[snackbar] Changes saved", After(screen, "tap EditButton"));
            // After the save the entry shows the new address and is disabled again.
            Assert.Contains("EmailEntry \"claire.f@exemple.fr\" (disabled)", After(screen, "tap EditButton"));
            // Choosing the mobile entry in the number picker makes the app dial that number.
            Assert.Contains("[dial] 06 45 12 78 90", After(screen, "answer 06 45 12 78 90 (Mobile)"));
        }

        [Fact]
        public void CustomerPlaceMovedToThePhonesPositionIsSaved()
        {
            using var server = new ServerProcess();
            // The phone's position is set before the map is opened, so geolocating moves the
            // customer's place to it.
            var screen = Run("locate 45.76,4.85\n" + Fontaine + "tap MapButton\ntap GeolocateDeviceButton\ntap SaveButton\n", server);

            Assert.Contains("1. You are here", After(screen, "tap MapButton"));
            Assert.Contains("[snackbar] Changes saved", After(screen, "tap SaveButton"));
            Assert.Contains("== CustomerCardView", After(screen, "tap SaveButton"));
            // The saved place is read straight from the server, and the coordinates must equal the
            // ones given to locate.
            var place = ServerCustomer(server, "02000000-0000-4000-8000-000000000001")["intervention_place_location"];
            Assert.Equal(45.76, (double)place["latitude"]);
            Assert.Equal(4.85, (double)place["longitude"]);
        }

        [Fact]
        public void EquipmentCreatedOnceTheFormIsComplete()
        {
            // The first CreateEquipmentButton tap opens the form and the second, on an empty form,
            // is refused. The mark, category and type dialogs are each left with back while their
            // Validate button is disabled. The form is then filled and created, the same customer
            // is opened again, an existing equipment is edited and duplicated.
            var screen = Run(Fontaine + "item tabs 2\ntap CreateEquipmentButton\ntap CreateEquipmentButton\n" +
                             "tap AddMarkButton\ntap ValidateButton\nback\ntap AddCategoryButton\nback\n" +
                             "type Marks Atlantic\ntype Types Calypso\ntype Categories Chauffe-eau\nitem EnergyPicker 4\ntap AddTypeButton\nback\ntap CreateEquipmentButton\n" +
                             "back\nitem CustomersListView 3\nitem tabs 2\ntap Chaudière murale à condensation\nanswer Action show equipment\n" +
                             "tap EditButton\ntype PowerEntry 28\ntap EditButton\ntap DuplicateButton\nanswer Yes\n");

            Assert.Contains("[snackbar] Complete all form", screen);
            Assert.Contains("ValidateButton [Validate] (disabled)", After(screen, "tap AddMarkButton"));
            Assert.Contains("ValidateButton [Validate] (disabled)", After(screen, "tap AddCategoryButton"));
            Assert.Contains("ValidateButton [Validate] (disabled)", After(screen, "tap AddTypeButton"));
            // No mark was created from the empty dialogs.
            Assert.DoesNotContain("Able create equipment mark", screen);
            // The last CreateEquipmentButton tap is the successful one; the slice also covers
            // everything that follows it.
            var created = After(screen, "tap CreateEquipmentButton");
            Assert.Contains("[snackbar] Able create equipment", created);
            Assert.Contains("EquipmentsListView (2 items)", created);
            Assert.Contains("2. [Atlantic Calypso Chauffe-eau] | Atlantic | Calypso | Chauffe-eau", created);
            // The customer opened again (the same row tapped again) lists it from the phone's cache.
            Assert.Contains("== CustomerCardView", After(screen, "item CustomersListView 3"));
            Assert.Contains("2. [Atlantic Calypso Chauffe-eau]", After(screen, "item tabs 2"));
            // The copy made after an edit has the saved values.
            Assert.Contains("PowerEntry \"28\"", After(screen, "answer Yes"));
        }

        [Fact]
        public void TypedEquipmentNameIsKeptWhenTheMarkAndTypeArePicked()
        {
            // The name is typed before the mark and type are picked, and it must survive them.
            var screen = Run(Fontaine + "item tabs 2\ntap CreateEquipmentButton\ntype NameEntry Chaudière du sous-sol\ntype Marks Atlantic\ntype Types Calypso\n");

            Assert.Contains("NameEntry \"Chaudière du sous-sol\"", After(screen, "type Types Calypso"));
        }

        [Fact]
        public void PickedPictureIsNamedThenAttachedToTheEquipment()
        {
            // The picture goes in a fresh folder, and the small text PDF is written beside it.
            var picture = Path.Combine(TestApp.NewFolder(), "plaque.png");
            File.WriteAllBytes(picture, Png);
            var notice = Path.Combine(Path.GetDirectoryName(picture), "notice.pdf");
            File.WriteAllText(notice, "%PDF-1.4\n1 0 obj <</Type/Catalog/Pages 2 0 R>> endobj\n2 0 obj <</Type/Pages/Kids[3 0 R]/Count 1>> endobj\n" +
                "3 0 obj <</Type/Page/Parent 2 0 R/MediaBox[0 0 595 842]/Contents 4 0 R/Resources<</Font<</F1 5 0 R>>>>>> endobj\n" +
                "4 0 obj <</Length 37>> stream\nBT /F1 24 Tf 72 720 Td (Notice) Tj ET\nendstream endobj\n" +
                "5 0 obj <</Type/Font/Subtype/Type1/BaseFont/Helvetica>> endobj\ntrailer <</Size 6/Root 1 0 R>>\n%%EOF\n");
            // Each pick line sets the file the next file-explorer choice returns.
            var screen = Run(Fontaine + "item tabs 2\ntap Chaudière murale à condensation\nanswer Action show equipment\ntap AttachmentsButton\n" +
                             $"pick {picture}\ntap PickFileButton\nanswer Action from file explorer\n" +
                             "type NameEntry Plaque signalétique\ntype NameEntry Photo chaudière\ntap ConfirmButton\n" +
                             $"pick {notice}\ntap PickFileButton\nanswer Action from file explorer\ntap CancelButton\n" +
                             "item AttachmentsListView 1\nanswer Action delete attachment\nanswer Ok\n");

            // The proposed name is the file's name without its extension.
            Assert.Contains("NameEntry \"plaque\"", screen);
            // The equipment already has an attachment of this name, so Ok stays disabled until
            // another name is typed.
            Assert.Contains("ConfirmButton [Ok] (disabled)", After(screen, "type NameEntry Plaque signalétique"));
            Assert.Contains("Name already used", After(screen, "type NameEntry Plaque signalétique"));
            Assert.Contains("AttachmentsListView (2 items)", After(screen, "tap ConfirmButton"));
            Assert.Contains("1. Photo chaudière", After(screen, "tap ConfirmButton"));
            // A PDF of text alone is named too.
            Assert.Contains("NameEntry \"notice\"", After(screen, "answer Action from file explorer"));
            // Deleting the first attachment asks for confirmation and leaves one item.
            Assert.Contains("Confirm delete attachment", After(screen, "answer Action delete attachment"));
            Assert.Contains("AttachmentsListView (1 item)", After(screen, "answer Ok"));
        }

        [Fact]
        public void EquipmentTheServerRefusesToDeleteKeepsItsAttachments()
        {
            var picture = Path.Combine(TestApp.NewFolder(), "plaque.png");
            File.WriteAllBytes(picture, Png);
            // The server is shared with the back office, which changes its data during the
            // session.
            using var server = new ServerProcess();
            const string Heater = "tap Chauffe-eau thermodynamique 200 L\n";
            // HostSession.Run is called directly here, because this script ends with its own quit
            // and hands over the midway callback.
            var screen = HostSession.Run(HostSession.LogIn + MyCustomers + "item CustomersListView 4\nitem tabs 2\n" + Heater + "answer Action show equipment\n" +
                                         $"tap AttachmentsButton\npick {picture}\ntap PickFileButton\nanswer Action from file explorer\ntap ConfirmButton\nback\nback\nmidway\n" +
                                         Heater + "answer Action delete equipment\nanswer Yes\n" + Heater + "answer Action show equipment\ntap AttachmentsButton\nquit\n",
                server, midway: () =>
                {
                    // Meanwhile the back office names the equipment on an intervention.
                    using var backOffice = server.SignedIn("jdumont", "Dumont-2026");
                    // Linking this equipment to an intervention makes the server refuse the later
                    // delete; EnsureSuccessStatusCode fails the test if the link itself is
                    // refused.
                    backOffice.PostAsync("command/v1/intervention/10000000-0000-4000-8000-000000000001/equipment", new StringContent(
                        "{\"id\":\"0e000000-0000-4000-8000-000000000001\",\"equipment_id\":\"04000000-0000-4000-8000-000000000004\"}",
                        Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
                });

            // The refused delete must keep the equipment and the attachment added earlier.
            Assert.Contains("[snackbar] Cannot delete used equipment", After(screen, "answer Yes"));
            Assert.Contains("AttachmentsListView (1 item)", After(screen, "tap AttachmentsButton"));
        }

        [Fact]
        public void HistoryListsPastInterventionsAndOpensTheirReport()
        {
            // The third tab holds the history, and Button#2 opens a past intervention's report.
            var screen = Run(Fontaine + "item tabs 3\ntap Button#2\n");

            var history = After(screen, "item tabs 3");
            Assert.Contains("\"INT-1005\"", history);
            Assert.Contains("\"• Realised by Julien Dumont\"", history);
            Assert.Contains("\"F-2026-0001\"", history);
            Assert.Contains("== InterventionReportPdfView", After(screen, "tap Button#2"));
        }

        /// <summary>The customer as the server stand-in now holds it.</summary>
        private static JObject ServerCustomer(ServerProcess server, string id)
        {
            // This client signs in by hand: it posts the technician's credentials, takes
            // data.token from the reply and sends it as a Bearer header. It returns the customer's
            // data object and is disposed when the method returns.
            using var http = new HttpClient { BaseAddress = new Uri(server.Url) };
            var login = http.PostAsync("command/auth/mobile/login",
                new StringContent("{\"username\":\"lmartin\",\"password\":\"Martin-2026\"}", Encoding.UTF8, "application/json")).Result;
            var token = (string)JObject.Parse(login.Content.ReadAsStringAsync().Result)["data"]["token"];
            http.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
            return (JObject)JObject.Parse(http.GetStringAsync("query/api/v6/mobile/client/" + id).Result)["data"];
        }
    }
}

/*
 * Drives the app through the host with scripted commands, one per line, and checks the screens the
 * host prints back. Each script starts from the login page, most after HostSession.LogIn; After
 * cuts the printed output down to the part that follows one command, so an assertion looks only at
 * the screen that command produced. Tests that change server data create one ServerProcess and
 * pass it to two runs: the first run acts, and the second, a new session on the same server, reads
 * the result.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using Xunit;

namespace Velvivio.Tests
{
    /// <summary>
    /// Register, developer mode, log out, and the planning's tabs and actions, each
    /// from the login page through the host; where a job changes server data, a second session on
    /// the same server reads it back.
    /// </summary>
    public class PlanningJobTests
    {
        /// <summary>
        /// Tomorrow as month/day/year with two-digit month and day, written with the invariant
        /// culture so the text typed into the date picker does not depend on the machine's culture;
        /// it is computed once, when the class is first used.
        /// </summary>
        private static readonly string Tomorrow = DateTime.Today.AddDays(1).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);

        /// <summary>The screen printed after the given command's first run, or its last when first is false.</summary>
        private static string After(string screen, string command, bool first = false)
        {
            // The echo is matched with its trailing newline so a command never matches a longer
            // one that starts with it, such as "item tabs 1" inside "item tabs 10"; first picks
            // the earliest run, otherwise the latest.
            var start = first ? screen.IndexOf("> " + command + "\n", StringComparison.Ordinal) : screen.LastIndexOf("> " + command + "\n", StringComparison.Ordinal);
            Assert.True(start >= 0, $"'{command}' was not run");
            // The slice ends just before the next echoed prompt, searched from past this echo's ">
            // "; for "> a\nA\n> b\nB" and command a, start is 0, end is 5 and the result is ">
            // a\nA". With no later prompt the slice runs to the end of the output.
            var end = screen.IndexOf("\n> ", start + 2, StringComparison.Ordinal);
            return end < 0 ? screen.Substring(start) : screen.Substring(start, end - start);
        }

        [Fact]
        public void NewAccountIsRegisteredAndLogsIn()
        {
            // Entry#3 and Entry#5 are left empty; two agreement prompts are accepted and the
            // confirmation dismissed, then the script logs in with mcurie, the username the form
            // builds from the first and last names, as PlanningRuleTests also checks.
            var screen = HostSession.Run("tap Register\ntype Entry#1 Marie\ntype Entry#2 Curie\ntype Entry#4 marie.curie@example.fr\n"
                + "type Entry#6 secret1\ntap Button#2\nanswer Accept\nanswer Accept\nanswer Ok\n"
                + "type UsernameField mcurie\ntype PasswordField secret1\ntap Login\nquit\n");

            // While the agreements are asked, the button cannot send a second registration.
            Assert.Contains("Button#2 [Register] (disabled)", After(screen, "tap Button#2"));
            Assert.Contains("Le compte mcurie a été créé.", screen);
            Assert.Contains("== PlanningTodoView", After(screen, "tap Login"));
        }

        [Fact]
        public void DeveloperModeShowsTheServerPickerAndDeviceDetails()
        {
            // Seven taps on the developer-mode control, then Picker#1 is chosen before logging in.
            var taps = string.Concat(Enumerable.Repeat("tap Developer mode\n", 7));
            var screen = HostSession.Run(taps + "item Picker#1 1\n" + HostSession.LogIn + "tap menu\nitem MenuListView 6\nitem SettingsListView 1\nquit\n");

            // Checked anywhere in the output rather than after a given tap.
            Assert.Contains("There are still 4 steps to be developer", screen);
            Assert.Contains("\"Server\": Debug", After(screen, "item Picker#1 1"));
            // The settings entry opened through the menu after login must report Debug, the value
            // picked before login.
            Assert.Contains("Platform : Debug", After(screen, "item SettingsListView 1"));
        }

        [Fact]
        public void LogOutReturnsToLoginAndForgetsTheCredentials()
        {
            // Both runs share this folder and server, so the second starts with whatever the first
            // left stored; landing on LoginView without reaching PlanningTodoView shows the
            // log-out kept no credentials.
            var folder = TestApp.NewFolder();
            using var server = new ServerProcess();
            var first = HostSession.Run(HostSession.LogIn + "tap menu\nitem MenuListView 8\nquit\n", server, folder);
            var second = HostSession.Run("quit\n", server, folder);

            Assert.Contains("== LoginView", After(first, "item MenuListView 8"));
            Assert.Contains("== LoginView", second);
            Assert.DoesNotContain("== PlanningTodoView", second);
        }

        [Fact]
        public void PlanningDatesReloadTheToDoAndEndedTabs()
        {
            // Four days forward, then tab 4, then four days back: the last Next screen must list
            // the training entry, and the last Previous screen, back on the first day with tab 4
            // still selected, must list INT-1004.
            var screen = HostSession.Run(HostSession.LogIn + "tap Next\ntap Next\ntap Next\ntap Next\nitem tabs 4\n"
                + "tap Previous\ntap Previous\ntap Previous\ntap Previous\nquit\n");

            Assert.Contains("Formation", After(screen, "tap Next"));
            Assert.Contains("INT-1004", After(screen, "tap Previous"));
        }

        [Fact]
        public void ToScheduleSearchFiltersTheList()
        {
            // Two searches in tab 1: the first name matches nothing and gives an empty list, the
            // second finds INT-1001; first: true reads the earlier search's screen.
            var screen = HostSession.Run(HostSession.LogIn + "item tabs 1\ntype InterventionSearch Fontaine\ntap Search\n"
                + "type InterventionSearch Girard\ntap Search\nquit\n");

            Assert.Contains("(0 items)", After(screen, "tap Search", first: true));
            Assert.Contains("INT-1001", After(screen, "tap Search"));
        }

        [Fact]
        public void CreateOffersInterventionThenEvent()
        {
            var screen = HostSession.Run(HostSession.LogIn + "tap Create\nanswer Action create event\nquit\n");

            // The action sheet lists the intervention choice first and the event choice second,
            // and choosing the event opens CreateEventView.
            Assert.Contains("1. Action create intervention\n  2. Action create event", After(screen, "tap Create"));
            Assert.Contains("== CreateEventView", After(screen, "answer Action create event"));
        }

        [Fact]
        public void StartedAppointmentsMoveToOnGoing()
        {
            using var server = new ServerProcess();
            // Opens the first appointment and leaves with the do-nothing choice, reopens and
            // starts it, then starts one from tab 1 after confirming; show prints the screen
            // before quitting.
            var first = HostSession.Run(HostSession.LogIn + "item ScheduledTasksList 1\nanswer Action nothing\nitem ScheduledTasksList 1\nanswer Action start the appointment\n"
                + "item tabs 1\nitem ScheduledTasksList 1\nanswer Action start an appointment\nanswer Yes\nshow\nquit\n", server);
            // A second session on the same server must find three rows in tab 3, including
            // INT-1001 and INT-1002.
            var second = HostSession.Run(HostSession.LogIn + "item tabs 3\nquit\n", server);

            var onGoing = After(second, "item tabs 3");
            // None of the chosen actions may fall back to the not-implemented message.
            Assert.DoesNotContain("Feature not yet implemented", first);
            Assert.Contains("(3 items)", onGoing);
            Assert.Contains("INT-1001", onGoing);
            Assert.Contains("INT-1002", onGoing);
        }

        [Fact]
        public void SuspendedAppointmentOffersResume()
        {
            using var server = new ServerProcess();
            // The first run suspends the first tab-3 appointment; the second run on the same
            // server is offered resume, resumes, and reopening the same row offers suspend again.
            HostSession.Run(HostSession.LogIn + "item tabs 3\nitem ScheduledTasksList 1\nanswer Action suspend appointment\nshow\nquit\n", server);
            var second = HostSession.Run(HostSession.LogIn + "item tabs 3\nitem ScheduledTasksList 1\nanswer Action resume appointment\n"
                + "item ScheduledTasksList 1\nquit\n", server);

            Assert.Contains("1. Action resume appointment", After(second, "item ScheduledTasksList 1", first: true));
            Assert.Contains("1. Action suspend appointment", After(second, "item ScheduledTasksList 1"));
        }

        [Fact]
        public void EndedAppointmentMovesToEndedAndItsInterventionBackToSchedule()
        {
            using var server = new ServerProcess();
            // Ending the first tab-3 appointment empties that list and puts INT-1003 under tab 4;
            // a second session on the same server finds INT-1003 back in tab 1.
            var first = HostSession.Run(HostSession.LogIn + "item tabs 3\nitem ScheduledTasksList 1\nanswer Action end of appointment\nitem tabs 4\nshow\nquit\n", server);
            var second = HostSession.Run(HostSession.LogIn + "item tabs 1\nquit\n", server);

            Assert.Contains("(0 items)", After(first, "answer Action end of appointment"));
            Assert.Contains("INT-1003", After(first, "item tabs 4"));
            Assert.Contains("INT-1003", After(second, "item tabs 1"));
        }

        [Fact]
        public void EndedInterventionOpensItsReportWithDefaultLines()
        {
            // The script answers Yes twice, so the invoice check below, which reads the last run
            // of that answer, sees the screen after the invoice confirmation, not after the
            // end-of-intervention one.
            var screen = HostSession.Run(HostSession.LogIn + "item tabs 3\nitem ScheduledTasksList 1\nanswer Action end of intervention\nanswer Yes\n"
                + "answer Action create intervention report\nback\nitem tabs 4\nitem ScheduledTasksList 1\nanswer Action create invoice\nanswer Yes\nquit\n");

            var report = After(screen, "answer Action create intervention report");
            // The report opens with its default lines, a travel line and a labour line.
            Assert.Contains("== InterventionReportItemsView", report);
            Assert.Contains("Déplacement zone 1", report);
            Assert.Contains("Main d'œuvre technicien", report);
            var invoice = After(screen, "answer Yes");
            Assert.Contains("== InvoiceItemsView", invoice);
            // On the invoice the labour line is numbered 2, after one other line.
            Assert.Contains("2. Main d'œuvre technicien | ", invoice);
        }

        [Fact]
        public void ScheduledInterventionShowsOnTomorrowsToDo()
        {
            // Only the start is typed, tomorrow at 14:00; the tabs are switched 2, 1, 2 before
            // moving one day forward, where the row must read 14:00 - 15:00.
            var screen = HostSession.Run(HostSession.LogIn + "item tabs 1\nitem ScheduledTasksList 1\nanswer Action schedule appointment\n"
                + $"tap New appointment\ntype DatePicker#1 {Tomorrow}\ntype TimePicker#1 14:00\ntap Validate\nitem tabs 2\nitem tabs 1\nitem tabs 2\ntap Next\nquit\n");

            Assert.Contains("INT-1001 | Dépannage | 14:00 - 15:00", After(screen, "tap Next"));
            // No badge with the count 1 may appear anywhere in the output.
            Assert.DoesNotContain("[badge] 1", screen);
        }

        [Fact]
        public void ToScheduleLoadsMoreAndShowsItsFirstPageAgainOnReturn()
        {
            // The back office, signed in separately, adds six interventions for the same owner and
            // client; the id suffix 10{i} gives 101 to 106, so each is distinct.
            using var server = new ServerProcess();
            using (var backOffice = server.SignedIn("jdumont", "Dumont-2026"))
                for (var i = 1; i <= 6; i++)
                    backOffice.PostAsync("command/v1/intervention", new StringContent(
                        $"{{\"intervention_id\":\"10000000-0000-4000-8000-00000000010{i}\",\"owner_id\":\"01000000-0000-4000-8000-000000000002\",\"client_id\":\"02000000-0000-4000-8000-000000000001\",\"creation_date\":\"2026-12-04T16:20:00Z\","
                        + "\"type\":{\"name\":\"Dépannage\",\"color\":\"#E74C3C\",\"category\":\"reparation\"}}",
                        Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
            var screen = HostSession.Run(HostSession.LogIn + "item tabs 1\ntap Load more\nitem tabs 2\nitem tabs 1\nquit\n", server);

            // Tab 1 first shows five rows, Load more brings it to seven, and leaving for tab 2 and
            // coming back shows the five-row first page again; first: true reads the first visit,
            // the default reads the return.
            Assert.Contains("(5 items)", After(screen, "item tabs 1", first: true));
            Assert.Contains("(7 items)", After(screen, "tap Load more"));
            Assert.Contains("(5 items)", After(screen, "item tabs 1"));
        }

        [Fact]
        public void CancelledInterventionLeavesThePlanningAndCancelledAppointmentGoesBackToSchedule()
        {
            using var server = new ServerProcess();
            // Cancels the first intervention in tab 1, then the first appointment in tab 2, then
            // returns to tab 1.
            var first = HostSession.Run(HostSession.LogIn + "item tabs 1\nitem ScheduledTasksList 1\nanswer Action cancel intervention\nanswer Yes\n"
                + "item tabs 2\nitem ScheduledTasksList 1\nanswer Action cancel appointment\nanswer Yes\nitem tabs 1\nshow\nquit\n", server);
            var second = HostSession.Run(HostSession.LogIn + "item tabs 1\nquit\n", server);

            // The first run's last tab-1 screen and a later session's must each hold a single row,
            // INT-1002.
            foreach (var toSchedule in new[] { After(first, "item tabs 1"), After(second, "item tabs 1") })
            {
                Assert.Contains("(1 item)", toSchedule);
                Assert.Contains("INT-1002", toSchedule);
            }
        }
    }
}

using System;
using System.Net.Http;
using System.Text;
using Xunit;

namespace Velvivio.Tests
{
    /// <summary>
    /// Log in: from the login page to the technician's planning, and the messages for
    /// missing and wrong credentials; a deactivated account and a server in maintenance.
    /// </summary>
    public class LoginJobTests
    {
        [Fact]
        public void TechnicianReachesTheirPlanning()
        {
            var screen = HostSession.Run(HostSession.LogIn + "quit\n");

            Assert.Contains("== PlanningTodoView", screen);
            Assert.Contains("INT-1002", screen);
            Assert.DoesNotContain("INT-1007", screen);
        }

        [Fact]
        public void MissingAndWrongCredentialsAreRefused()
        {
            var screen = HostSession.Run("type UsernameField lmartin\ntap Login\ntype PasswordField wrong\ntap Login\nquit\n");

            Assert.Contains("\"Missing credentials\"", screen);
            Assert.Contains("\"Identifiant ou mot de passe incorrect.\"", screen);
            Assert.DoesNotContain("== PlanningTodoView", screen);
        }

        /// <summary>The back office deactivates lmartin while the phone is signed in: its next sync logs it out; signed in again once reactivated, so does its next command, and it cannot log in again.</summary>
        [Fact]
        public void DeactivatedAccountIsLoggedOut()
        {
            using var server = new ServerProcess();
            void Activation(bool value)
            {
                using var backOffice = server.SignedIn("jdumont", "Dumont-2026");
                backOffice.PutAsync("command/v1/user/01000000-0000-4000-8000-000000000002/activation",
                    new StringContent($"{{\"value\":{value.ToString().ToLowerInvariant()}}}", Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
            }

            var synced = HostSession.Run(HostSession.LogIn + "midway\ntap menu\nitem MenuListView 6\nitem SettingsListView 9\nanswer Action update only\nquit\n",
                server, midway: () => Activation(false));
            Activation(true);
            var screen = HostSession.Run(HostSession.LogIn + "midway\nitem tabs 3\nitem ScheduledTasksList 1\nanswer Action end of intervention\nanswer Yes\ntap Login\nquit\n",
                server, midway: () => Activation(false));

            var afterSync = synced.Substring(synced.IndexOf("> answer Action update only", StringComparison.Ordinal));
            Assert.StartsWith("== LoginView", afterSync.Substring(afterSync.IndexOf("== ", StringComparison.Ordinal)));
            var answered = screen.Substring(screen.IndexOf("> answer Yes", StringComparison.Ordinal));
            Assert.StartsWith("== LoginView", answered.Substring(answered.IndexOf("== ", StringComparison.Ordinal)));
            Assert.Contains("\"Ce compte est désactivé.\"", answered);
        }

        /// <summary>In maintenance the log-in says so and the phone stays read-only: an intervention in progress offers no action that changes it.</summary>
        [Fact]
        public void MaintenanceKeepsThePhoneReadOnly()
        {
            using var server = new ServerProcess(maintenance: true);
            var screen = HostSession.Run(HostSession.LogIn + "answer Ok\nitem tabs 3\nitem ScheduledTasksList 1\nquit\n", server);

            Assert.Contains("alert: Maintenance in progress\n  You can use velvivio in readonly only", screen);
            Assert.Contains("action sheet: Mr Bernard Hugo", screen);
            Assert.DoesNotContain("Action end of intervention", screen);
        }
    }
}

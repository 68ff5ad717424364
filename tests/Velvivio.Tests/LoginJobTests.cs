using Xunit;

namespace Velvivio.Tests
{
    /// <summary>
    /// Job 1, log in: from the login page to the technician's planning, and the messages for
    /// missing and wrong credentials.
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
    }
}

using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Velvivio.DataSource.User;
using Velvivio.Model.Authentication;
using Velvivio.Resource;
using Velvivio.Service.Cache.Authentication;
using Velvivio.Toolkit.Ioc;
using Velvivio.ViewModel;
using Velvivio.ViewModel.Register;
using Xunit;

namespace Velvivio.Tests
{
    /// <summary>
    /// The rules the register form and the appointment form check before anything is sent, and
    /// the forced log-out a forbidden reply causes.
    /// </summary>
    [Collection(InProcessApp.Name)]
    public class PlanningRuleTests
    {
        /// <summary>
        /// The first failing rule names the error; the phone is optional, read in the chosen
        /// country unless it carries its own prefix, and must be a line a person answers; the
        /// password counts without its surrounding spaces.
        /// </summary>
        [Theory]
        [InlineData("marie.curie@example.fr", "", "", nameof(AppResources.MissingFields))]
        [InlineData("marie.curie@example", "", "secret1", nameof(AppResources.InvalidEmail))]
        [InlineData("marie.curie@example.fr", "07911 123456", "secret1", nameof(AppResources.InvalidPhone))]
        [InlineData("marie.curie@example.fr", "0800 123 456", "secret1", nameof(AppResources.InvalidPhone))]
        [InlineData("marie.curie@example.fr", "+44 7911 123456", " abc12 ", nameof(AppResources.InvalidPassword))]
        [InlineData("marie.curie@example.fr", "06 12 34 56 78", "secret1", null)]
        public void RegisterFormNamesTheFirstBrokenRule(string email, string phone, string password, string? error)
        {
            TestApp.Start();
            var form = (RegisterViewModel)Resolver.Resolve<IRegisterViewModel>();
            form.Firstname = "Marie";
            form.Lastname = "Curie";
            form.Email = email;
            form.Phone = phone;
            form.Password = password;

            Assert.Equal(error == null, form.CanRegister);
            Assert.Equal(error == null ? string.Empty : typeof(AppResources).GetProperty(error).GetValue(null), form.Error);
            Assert.Equal("mcurie", form.Username);
        }

        /// <summary>
        /// A start in the past, an empty period and hours outside the company's planning (7 to 19)
        /// are each refused with their own message before the appointment is booked.
        /// </summary>
        [Fact]
        public void AppointmentFormRefusesPastEmptyAndOutOfHoursSlots()
        {
            var today = DateTime.Today.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            var tomorrow = DateTime.Today.AddDays(1).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            var screen = HostSession.Run(HostSession.LogIn + "item tabs 1\nitem ScheduledTasksList 1\nanswer Action schedule appointment\ntap New appointment\n"
                + $"type DatePicker#1 {today}\ntype TimePicker#1 00:00\ntap Validate\nanswer Ok\n"
                + $"type DatePicker#1 {tomorrow}\ntype TimePicker#1 08:00\ntype TimePicker#2 08:00\ntap Validate\nanswer Ok\n"
                + "type TimePicker#1 06:00\ntype TimePicker#2 07:00\ntap Validate\nanswer Ok\n"
                + "type TimePicker#1 18:00\ntype TimePicker#2 20:00\ntap Validate\nanswer Ok\nquit\n");

            var alerts = screen.Split("alert: New appointment\n  ");
            Assert.Equal(5, alerts.Length);
            Assert.StartsWith(AppResources.StartDateAppointmentInvalid + "\n", alerts[1]);
            Assert.StartsWith(AppResources.PeriodAppointmentInvalid + "\n", alerts[2]);
            Assert.StartsWith(AppResources.HoursMustBeIncludedInSchedule + "\n", alerts[3]);
            Assert.StartsWith(AppResources.HoursMustBeIncludedInSchedule + "\n", alerts[4]);
            Assert.DoesNotContain("== PlanningToScheduleView", screen.Substring(screen.IndexOf("> tap New appointment", StringComparison.Ordinal)));
        }
    }
}

/*
 * Builds an HTML text summary of an intervention's ended appointments and exposes it, along with a
 * customer code line and the intervention's display id, as bindable properties for a popup.
 * Initialize fills ClientCode and DisplayId, then awaits BuildSummary and stores its result in
 * InterventionSummary, and each setter raises a change notification. BuildSummary totals the
 * elapsed minutes and counts the appointments. It then looks up each appointment's repairman and
 * the connected user through the user service. It picks a resource format string by whether the
 * appointment spans one day or several and whether the connected user may edit it.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.Customer;
using Velvivio.Model.Intervention;
using Velvivio.Model.User;
using Velvivio.Resource;
using Velvivio.Service.User;
using Velvivio.Toolkit.Extensions;
using Velvivio.ViewModel.Navigation;
using Xamarin.Forms;


namespace Velvivio.ViewModel.Intervention
{
    public class InterventionSummaryViewModel : Toolkit.ViewModel.ViewModelBase, IInterventionSummaryViewModel
    {
        private readonly IUserService _userService;

        private string _clientCode = string.Empty;
        private string _displayId = string.Empty;
        private string _interventionSummary = string.Empty;

        public InterventionSummaryViewModel(INavigationManager navigationManager, IUserService userService)
        {
            _userService = userService;

            // The command only forwards to the navigation manager's ClosePopup, so closing needs
            // no state from this view model.
            ClosePopupCommand = new Command(navigationManager.ClosePopup);
        }

        public string ClientCode
        {
            get => _clientCode;
            private set
            {
                _clientCode = value;
                RaisePropertyChanged(nameof(ClientCode));
            }
        }

        public string DisplayId
        {
            get => _displayId;
            private set
            {
                _displayId = value;
                RaisePropertyChanged(nameof(DisplayId));
            }
        }

        public string InterventionSummary
        {
            get => _interventionSummary;
            // Unlike ClientCode and DisplayId, this setter is public, so a caller can replace the
            // text that Initialize built.
            set
            {
                _interventionSummary = value;
                RaisePropertyChanged(nameof(InterventionSummary));
            }
        }

        public ICommand ClosePopupCommand { get; }

        #region INavigableViewModel

        public async Task Initialize(IIntervention intervention)
        {
            // The customer is cast to ICustomerBase twice; if the cast fails or ExternalId is null
            // or empty, the property becomes an empty string rather than a bare label.
            ClientCode = (!string.IsNullOrEmpty((intervention.Customer as ICustomerBase)?.ExternalId))
                ? $"{AppResources.CustomerCode} : {(intervention.Customer as ICustomerBase)?.ExternalId}"
                : string.Empty;

            DisplayId = intervention.DisplayId;

            // The summary is set last, after the awaited lookups finish, so the bound view gets
            // the whole text in one change notification.
            InterventionSummary = await BuildSummary(intervention);
        }

        #endregion

        public async Task<string> BuildSummary(IIntervention intervention)
        {
            StringBuilder summary = new StringBuilder();

            // Only appointments with status Ended are kept, ordered by their executed end, or by
            // their planned end when no executed end exists; the query is lazy, so the Sum, Count,
            // Any and foreach calls below each run it again.
            var appointments = intervention.AllAppointments
                .Where(a => a.Status == AppointmentStatusEnum.Ended)
                .OrderBy(a => a.ExecutedEndDateTime ?? a.PlannedEndDateTime);

            // ElapsedTime is read as minutes.
            var time = TimeSpan.FromMinutes(appointments.Sum(a => a.ElapsedTime));
            // TimeSpan.Hours wraps at 24, so whole days are folded back in; for example 1590
            // minutes gives 1 day, 2 hours and 30 minutes, shown as 26 h 30.
            var timeHours = time.Days * 24 + time.Hours;
            var timeMinutes = time.Minutes;

            summary
                .AppendFormat("{0} : <b>{1:D2} h {2:D2}</b><br>", AppResources.TotalTimeSpent, timeHours, timeMinutes)
                .Append("<br>")
                .AppendFormat("{0} : <b>{1}</b><br>", AppResources.NumberAppointments, appointments.Count())
                .Append("<br>");

            // The connected user is fetched once before the loop and reused for every
            // appointment's edit check.
            var connectedUser = await _userService
                    .GetConnectedUser()
                    .RunOnThread();

            // The outer list is opened only when at least one appointment exists, matching the
            // closing tag added after the loop.
            if (appointments.Any())
            {
                summary
                    .Append("<ul style=\"padding-left: 1em\">"); // to prevent bullet points from going over the margin
            }

            foreach (var appointment in appointments)
            {
                #region Dates and User

                // Appointments without a RepairmanId skip the lookup and use the format strings
                // that take no repairman argument.
                IUser? repairman = null;
                if (appointment.RepairmanId != null)
                {
                    repairman = await _userService.Get(appointment.RepairmanId.Value).RunOnThread();
                }

                // Both branches require IsRight before R is read; editing is allowed for
                // administrators, or when the appointment's RepairmanId equals R.Id.
                var canEdit = (connectedUser.IsRight && connectedUser.R.IsAdministrator) || (connectedUser.IsRight && appointment.RepairmanId != null && appointment.RepairmanId == connectedUser.R.Id);
                // Executed dates take precedence and planned dates fill in when an executed date
                // is missing; the same fallback is applied to startDate and endDate below.
                var sameDay = (appointment.ExecutedStartDateTime ?? appointment.PlannedStartDateTime)
                    .IsSameDay(appointment.ExecutedEndDateTime ?? appointment.PlannedEndDateTime);
                var startDate = appointment.ExecutedStartDateTime ?? appointment.PlannedStartDateTime;
                var endDate = appointment.ExecutedEndDateTime ?? appointment.PlannedEndDateTime;

                #endregion

                // The per-appointment duration uses the same day-folding as the total, so a
                // 90-minute appointment shows 01 h 30.
                var aTime = TimeSpan.FromMinutes(appointment.ElapsedTime);
                var aHours = aTime.Days * 24 + aTime.Hours;
                var aMinutes = aTime.Minutes;

                if (sameDay)
                {
                    if (canEdit)
                    {
                        if (repairman == null)
                        {
                            summary.AppendFormat(AppResources.OneDayAppointmentWithoutRepairmanDate.WrapTag("li"), startDate.ToString("dd/MM/yyyy"));
                        }
                        else
                        {
                            summary.AppendFormat(AppResources.OneDayAppointmentDate.WrapTag("li"), startDate.ToString("dd/MM/yyyy"), repairman.Trigram.WrapTag("b"));
                        }
                        // Only editors see the nested list with the start and end times and the
                        // time spent for a one-day appointment.
                        summary
                            .Append("<ul style=\"padding-left: 1em\">")
                            .AppendFormat(AppResources.AppointmentTime.WrapTag("li"), startDate.ToString("HH:mm"), endDate.ToString("HH:mm"))
                            .AppendFormat("<li>{0} : {1:D2} h {2:D2}</li>", AppResources.TimeSpent, aHours, aMinutes)
                            .Append("</ul>");
                    }
                    else
                    {
                        if (repairman == null)
                        {
                            summary.AppendFormat(AppResources.OneDayAppointmentWithoutRepairmanDate.WrapTag("li"), startDate.ToString("dd/MM/yyyy"));
                        }
                        else
                        {
                            summary.AppendFormat(AppResources.OneDayAppointmentDate.WrapTag("li"), startDate.ToString("dd/MM/yyyy"), repairman.Trigram.WrapTag("b"));
                        }
                    }
                }
                else
                {
                    if (canEdit)
                    {
                        if (repairman == null)
                        {
                            summary.AppendFormat(AppResources.MultiDayAppointmentWithoutRepairmanDate.WrapTag("li"),
                                startDate.ToString("dd/MM/yyyy"), startDate.ToString("HH:mm"), endDate.ToString("dd/MM/yyyy"), endDate.ToString("HH:mm"));
                        }
                        else
                        {
                            summary.AppendFormat(AppResources.MultiDayAppointmentDate.WrapTag("li"),
                                startDate.ToString("dd/MM/yyyy"), startDate.ToString("HH:mm"), endDate.ToString("dd/MM/yyyy"), endDate.ToString("HH:mm"), repairman.Trigram.WrapTag("b"));
                        }
                        // Multi-day appointments already show their times in the date line for
                        // editors, so the nested list only adds the time spent.
                        summary
                            .Append("<ul style=\"padding-left: 1em\">")
                            .AppendFormat("<li>{0} : {1:D2} h {2:D2}</li>", AppResources.TimeSpent, aHours, aMinutes)
                            .Append("</ul>");
                    }
                    else
                    {
                        if (repairman == null)
                        {
                            // Empty strings fill the time placeholders, so the same multi-day
                            // format serves users who cannot edit without showing times.
                            summary.AppendFormat(AppResources.MultiDayAppointmentWithoutRepairmanDate.WrapTag("li"),
                                startDate.ToString("dd/MM/yyyy"), string.Empty, endDate.ToString("dd/MM/yyyy"), string.Empty);
                        }
                        else
                        {
                            summary.AppendFormat(AppResources.MultiDayAppointmentDate.WrapTag("li"),
                                startDate.ToString("dd/MM/yyyy"), string.Empty, endDate.ToString("dd/MM/yyyy"), string.Empty, repairman.Trigram.WrapTag("b"));
                        }
                    }
                }

                // A line break separates each appointment's entry from the next.
                summary
                    .Append("<br>");
            }

            // This closes the outer list only when it was opened above.
            if (appointments.Any())
            {
                summary
                    .Append("</ul>");
            }

            return summary.ToString();
        }
    }
}

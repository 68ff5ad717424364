/*
 * Backs the map popup for one intervention. Initialize must run before either command, because
 * both read the intervention it stores. Initialize exposes the customer requests and internal
 * notes as HTML text, using resource texts as defaults. The call command dials the customer's
 * phones. The schedule command binds a handler to the appointment-added message, then opens the
 * calendar for the intervention. When an appointment arrives, the handler sends it to the server.
 * On success it updates the local intervention, writes the caches, broadcasts the update and
 * navigates back. On Conflict it stores the server's copy of the intervention in the caches and
 * shows a message matching the server's status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Resource;
using Velvivio.Service;
using Velvivio.Service.Geocoding;
using Velvivio.Service.Intervention;
using Velvivio.Service.Intervention.Attachment;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.Extensions;
using Velvivio.Model.Intervention.Status;
using Velvivio.Model.Appointment.Status;
using Velvivio.Service.Intervention.CustomField;
using Xamarin.Forms;
using Velvivio.Service.Appointment;
using Velvivio.Service.Intervention.Equipment;
using MoreLinq;
using Velvivio.Model.Appointment.Raw;
using Velvivio.Service.Messaging.Intervention;
using Velvivio.Service.Messaging.Cache;
using Velvivio.Toolkit.Planning;
using Velvivio.Toolkit;
using Velvivio.Model.Appointment;
using Velvivio.Model.Intervention;
using Velvivio.Model.Geocoding;
using Velvivio.ViewModel.Intervention.Event;
using Velvivio.ViewModel.Messaging.Appointment;
using Velvivio.ViewModel.Navigation;
using Velvivio.ViewModel.Appointment;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.ViewModel;
using Velvivio.Model.Phone;
using Velvivio.Model.Global;
using Velvivio.Service.Call;
using Velvivio.Model.Intervention.Json;

namespace Velvivio.ViewModel.Intervention.Map
{
    public class InterventionMapDetailPopupModel : ViewModelBase, IInterventionMapDetailPopupModel
    {
        private readonly INavigationManager _navigationManager;
        private readonly IUserMessageManager _userMessageManager;
        private readonly IInterventionService _interventionService;
        private readonly IInterventionCustomFieldService _customFieldService;
        private readonly IAppointmentService _appointmentService;
        private readonly IInterventionEquipmentService _equipmentService;
        private readonly IInterventionAttachmentService _attachmentService;
        private readonly IInterventionMessagingService _interventionMessagingService;
        private readonly IAppointmentMessagingService _appointmentMessagingService;
        private readonly ICacheMessagingService _cacheMessagingService;
        private readonly ICallService _callService;

        private string _customerRequests;
        private string _internalNotes;

        /// <summary>
        /// Set by Initialize and read by both commands and by the appointment handler. The handler
        /// changes this object in place through NewAppointment and UpdateStatus.
        /// </summary>
        private IIntervention _intervention;

        public InterventionMapDetailPopupModel(
            INavigationManager navigationManager,
            IUserMessageManager userMessageManager,
            IInterventionService interventionService,
            IInterventionCustomFieldService customFieldService,
            IAppointmentService appointmentService,
            IInterventionEquipmentService equipmentService,
            IInterventionAttachmentService attachmentService,
            IInterventionMessagingService interventionMessagingService,
            IAppointmentMessagingService appointmentMessagingService,
            ICacheMessagingService cacheMessagingService,
            ICallService callService) : base()
        {
            // The commands are created before the services are assigned. This is harmless, because
            // their delegates run only when executed, after construction has finished.
            CallCommand = new AsyncCommand(Call);
            ScheduleAppointmentCommand = new AsyncCommand(ScheduleAppointment);

            _navigationManager = navigationManager;
            _userMessageManager = userMessageManager;
            _interventionService = interventionService;
            _customFieldService = customFieldService;
            _appointmentService = appointmentService;
            _equipmentService = equipmentService;
            _attachmentService = attachmentService;
            _interventionMessagingService = interventionMessagingService;
            _appointmentMessagingService = appointmentMessagingService;
            _cacheMessagingService = cacheMessagingService;
            _callService = callService;
        }

        /// <summary>
        /// Gets the customer requests for the intervention
        /// </summary>
        public string CustomerRequests
        {
            get => _customerRequests;
            private set
            {
                _customerRequests = value;
                this.RaisePropertyChanged(nameof(CustomerRequests));
            }
        }

        /// <summary>
        /// Gets the internal notes for the intervention
        /// </summary>
        public string InternalNotes
        {
            get => _internalNotes;
            private set
            {
                _internalNotes = value;
                this.RaisePropertyChanged(nameof(InternalNotes));
            }
        }

        /// <summary>
        /// Command to display phone call alert
        /// </summary>
        public IAsyncCommand CallCommand { get; }

        /// <summary>
        /// Command to display the possibility to schedule an appointment
        /// </summary>
        public IAsyncCommand ScheduleAppointmentCommand { get; }

        /// <summary>
        /// Initialize the view model
        /// </summary>
        /// <param name="intervention">Intervention</param>
        public void Initialize(IIntervention intervention)
        {
            _intervention = intervention;

            // A null intervention throws here at the first property read, after the field has
            // already been set. The setters raise PropertyChanged, so a bound view shows the new
            // texts.
            CustomerRequests = intervention.CustomerRequests.EnsureValidHtml().GetValueOrDefault(AppResources.InterventionCustomerRequestEmpty);
            InternalNotes = intervention.InternalNotes.EnsureValidHtml().GetValueOrDefault(AppResources.InterventionInternalNotesEmpty);
        }

        /// <summary>
        /// Command to display new appointment creation if it's possible
        /// Validate new appointment modifications
        /// </summary>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation</returns>
        private async Task ScheduleAppointment()
        {
            // The handler is bound before the calendar opens, so an appointment added there
            // reaches it. It runs when that message arrives, not during this method, and it reads
            // _intervention at that time.
            _appointmentMessagingService.BindAppointmentAdded(
                async (_, e) =>
                {
                    // The left side of e carries the new appointment. Any other value is treated
                    // as a failure and only shows the NewAppointmentFailed alert.
                    if (e.IsLeft)
                    {
                        // result chooses the branch below. response is read only on Conflict,
                        // where its right side holds the server's current intervention.
                        var (result, response) = await _appointmentService.New(_intervention, e.L).RunOnThread();

                        switch (result)
                        {
                            // The appointment is added locally before the status check and the
                            // cache write. This way ToRaw serializes both the new appointment and
                            // the recomputed status.
                            case RequestResultEnum.Success:
                                // Update intervention entity
                                _intervention.NewAppointment(e.L);

                                // Refresh intervention status
                                if (_intervention.AllAppointments.Count(f => f.Status.OneOf(AppointmentStatusEnum.Ended, AppointmentStatusEnum.Started)) > 0)
                                {
                                    // Any completed or in-progress appointment makes the
                                    // intervention OnGoing. Otherwise the newly booked visit
                                    // makes it Planned.
                                    _intervention.UpdateStatus(InterventionStatusEnum.OnGoing);
                                }
                                else
                                {
                                    _intervention.UpdateStatus(InterventionStatusEnum.Planned);
                                }

                                // Update database
                                await Task.WhenAll(
                                    _interventionService.UpdateCache(_intervention.ToRaw()),
                                    _appointmentService.UpdateCache(e.L)
                                );

                                // Send update message
                                _interventionMessagingService.OnUpdateIntervention(this, _intervention);
                                // Both update messages are sent only after the awaited cache
                                // writes have finished, so listeners that reload from the cache
                                // see the new data.
                                _cacheMessagingService.OnRefreshCache(this, PlanningViewEnum.Calendar);

                                // The popup is closed with false here, while ScheduleAppointment
                                // closes it with true. ShowPrevious(2) then goes back two
                                // navigation steps.
                                _navigationManager.CloseInterventionMapDetailPopup(false);
                                await _navigationManager.ShowPrevious(2);
                                break;

                            // When the server also returned its intervention, the caches for the
                            // intervention and for all of its custom fields, appointments,
                            // attachments and equipment are overwritten with the server's copy.
                            // This happens before the user is told why the booking stopped.
                            case RequestResultEnum.Conflict:
                                if (response.IsRight)
                                {
                                    // Update database
                                    await Task.WhenAll(
                                        _interventionService.UpdateCache(response.R.ToRaw()),
                                        _customFieldService.UpdateCache(response.R.ToCustomFieldsRaw()),
                                        _appointmentService.UpdateCache(response.R.Appointments.Select(m => m.ToRaw(response.R.Id))),
                                        _attachmentService.UpdateCache(response.R.Attachments.Select(p => p.ToRaw(response.R.Id))),
                                        _equipmentService.UpdateCache(response.R.Equipments.Select(e => e.ToRaw(response.R.Id)))
                                    );

                                    // Display appropriate message to end-user
                                    switch (InterventionStatusHelper.ToEnum(response.R.Status.Value))
                                    {
                                        // An intervention that has ended can no longer be
                                        // scheduled. WaitingForPayment, Processed and Paid share one
                                        // message.
                                        case InterventionStatusEnum.WaitingForPayment:
                                        case InterventionStatusEnum.Processed:
                                        case InterventionStatusEnum.Paid:
                                            await _userMessageManager.Dialog.DisplayAlert(AppResources.ActionScheduleAppointment, AppResources.InterventionCurrentlyEnded, AppResources.Ok);
                                            break;

                                        case InterventionStatusEnum.Cancelled:
                                            await _userMessageManager.Dialog.DisplayAlert(AppResources.ActionScheduleAppointment, AppResources.InterventionCurrentlyCancelled, AppResources.Ok);
                                            break;

                                        // For Planned or OnGoing, the server's appointment list
                                        // decides the outcome. The new id present with a status
                                        // other than Unknown gives the appointment-status message.
                                        // The id absent gives the intervention-status message. The
                                        // id present with Unknown status takes the same
                                        // close-and-go-back path as success. Ids are compared as
                                        // strings through e.L.Id.ToString().
                                        case InterventionStatusEnum.Planned:
                                        case InterventionStatusEnum.OnGoing:
                                            if (response.R.Appointments.Any(t => t.Id == e.L.Id.ToString() && AppointmentStatusHelper.ToEnum(t.Status.Value) != AppointmentStatusEnum.Unknown))
                                            {
                                                await _userMessageManager.Dialog.DisplayAlert(AppResources.ActionScheduleAppointment, AppResources.NewAppointmentIsInterruptedDueToStatusAppointment, AppResources.Ok);
                                            }
                                            else if (!response.R.Appointments.Any(x => x.Id == e.L.Id.ToString()))
                                            {
                                                await _userMessageManager.Dialog.DisplayAlert(AppResources.ActionScheduleAppointment, AppResources.NewAppointmentIsInterruptedDueToStatusIntervention, AppResources.Ok);
                                            }
                                            else
                                            {
                                                _navigationManager.CloseInterventionMapDetailPopup(false);
                                                await _navigationManager.ShowPrevious(2);
                                            }
                                            break;

                                        // Any status not listed above only chooses between the two
                                        // interruption messages, based on whether the new
                                        // appointment's id is present on the server. No navigation
                                        // happens here.
                                        default:
                                            if (response.R.Appointments.Any(s => s.Id == e.L.Id.ToString()))
                                            {
                                                await _userMessageManager.Dialog.DisplayAlert(AppResources.ActionScheduleAppointment, AppResources.NewAppointmentIsInterruptedDueToStatusAppointment, AppResources.Ok);
                                            }
                                            else
                                            {
                                                await _userMessageManager.Dialog.DisplayAlert(AppResources.ActionScheduleAppointment, AppResources.NewAppointmentIsInterruptedDueToStatusIntervention, AppResources.Ok);
                                            }
                                            break;
                                    }

                                    // In every Conflict case that carries server data, the local
                                    // status takes the server's value after the message is shown.
                                    // This includes the case that navigated back. Unlike the
                                    // success path, no appointment is added to the local
                                    // intervention; only the caches received the server's list.
                                    _intervention.UpdateStatus(InterventionStatusHelper.ToEnum(response.R.Status.Value));

                                    // Send update message
                                    _interventionMessagingService.OnUpdateIntervention(this, _intervention);
                                    _cacheMessagingService.OnRefreshCache(this, PlanningViewEnum.Calendar);
                                }
                                else
                                {
                                    // Without server data, nothing is cached or broadcast and the
                                    // local intervention is left unchanged.
                                    await _userMessageManager.Dialog.DisplayAlert(AppResources.ActionScheduleAppointment, AppResources.NewAppointmentFailed, AppResources.Ok);
                                }
                                break;

                            // Any result other than Success or Conflict only shows the generic
                            // failure alert, leaving the caches and the intervention untouched.
                            default:
                                await _userMessageManager.Dialog.DisplayAlert(AppResources.ActionScheduleAppointment, AppResources.NewAppointmentFailed, AppResources.Ok);
                                break;
                        }
                    }
                    else
                    {
                        await _userMessageManager.Dialog.DisplayAlert(AppResources.ActionScheduleAppointment, AppResources.NewAppointmentFailed, AppResources.Ok);
                    }
                });

            // The popup is closed only if it is still displayed, this time passing true, before
            // the calendar for this intervention is shown.
            if (_navigationManager.IsInterventionMapDetailPopupDisplayed)
            {
                _navigationManager.CloseInterventionMapDetailPopup(true);
            }
            await _navigationManager.ShowCalendarForIntervention(_intervention);
        }

        /// <summary>
        /// Command to display phone call tools
        /// </summary>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation</returns>
        private async Task Call()
        {
            // Home and mobile numbers are passed in that order, with no null check on either. A
            // null Customer throws here. Choosing among the numbers is left to Dial.
            var phoneNumbers = new List<IPhoneNumber>
            {
                _intervention.Customer.HomePhone,
                _intervention.Customer.MobilePhone
            };

            await _callService.Dial(phoneNumbers);
        }
    }
}

/*
 * Collects an event type and a comment for a new event, then hands off to appointment selection
 * and creates the event once an appointment is reported back. Initialize loads the event types and
 * the optional calendar date, and the bindable properties derive button state and colours from the
 * selection and the comment length. ValidateCommand checks for a connected user, registers a
 * handler for the appointment-added message and then navigates either to the calendar or straight
 * to the add-appointment screen. When the message arrives, CreateEvent builds and saves a planned
 * event, broadcasts it, shows a snackbar and returns to the planning view.
 */
using Velvivio.Model.Appointment;
using Velvivio.Model.Event;
using Velvivio.Model.Event.Status;
using Velvivio.Model.Event.Type;
using Velvivio.Model.EventType;
using Velvivio.Model.User;
using Velvivio.Resource;
using Velvivio.Service.Event;
using Velvivio.Service.EventType;
using Velvivio.Service.Messaging.Event;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Appointment;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Appointment;
using Velvivio.ViewModel.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Event
{
    public class CreateEventViewModel : ViewModelBase, ICreateEventViewModel
    {
        private readonly IEventService _eventService;
        private readonly IEventTypeService _eventTypeService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly IUserService _userService;
        private readonly IEventMessagingService _eventMessagingService;
        private readonly IAppointmentMessagingService _appointmentMessagingService;
        private readonly IActionInProgressMessagingService _actionInProgressMessagingService;
        private readonly INavigationManager _navigationManager;

        /// <summary>
        /// Source for the picker names and for the event type picked in CreateEvent; it stays empty
        /// until Initialize completes.
        /// </summary>
        private IList<IEventType> _eventTypes;
        /// <summary>
        /// Stays null when Initialize is given no date, which makes Validate send the user to the
        /// calendar instead of the add-appointment screen.
        /// </summary>
        private ICalendarDate _calendarDate;
        private string _comment;
        private int _eventTypeSelectedIndex;
        private bool _isActionRunning;

        public CreateEventViewModel(IEventService eventService, IEventTypeService eventTypeService,
                                    IUserMessageManager userMessageManager, IUserService userService, IEventMessagingService eventMessagingService,
                                    IAppointmentMessagingService appointmentMessagingService, IActionInProgressMessagingService actionInProgressMessagingService,
                                    INavigationManager navigationManager)
        {
            _eventService = eventService;
            _eventTypeService = eventTypeService;
            _userMessageManager = userMessageManager;
            _userService = userService;
            _eventMessagingService = eventMessagingService;
            _appointmentMessagingService = appointmentMessagingService;
            _actionInProgressMessagingService = actionInProgressMessagingService;
            _navigationManager = navigationManager;

            _eventTypes = new List<IEventType>();
            _eventTypeSelectedIndex = 0;
            _comment = string.Empty;

            ValidateCommand = new AsyncCommand(Validate);
        }

        public IAsyncCommand ValidateCommand { get; }

        /// <summary>
        /// Awaits the event type list before raising change notifications, so bindings read the
        /// loaded list. It always returns true, and a failing service call surfaces as an exception
        /// from the task.
        /// </summary>
        public async Task<bool> Initialize(ICalendarDate calendarDate)
        {
            _eventTypes = await _eventTypeService.GetAll().RunOnThread();
            _calendarDate = calendarDate;

            RaisePropertyChanged(nameof(EventTypes));
            RaisePropertyChanged(nameof(EventTypeSelectedIndex));
            RaisePropertyChanged(nameof(IsValidateEnable));
            RaisePropertyChanged(nameof(ButtonValidateColor));

            return true;
        }

        /// <summary>
        /// Builds a new list from the loaded types on each read, in the same order as _eventTypes,
        /// so picker indexes map directly to it.
        /// </summary>
        public IList<string> EventTypes => _eventTypes.Select(x => x.Name).ToList();

        public string Comment
        {
            get => _comment;

            set
            {
                _comment = value;
                RaisePropertyChanged(nameof(Comment));
                RaisePropertyChanged(nameof(IsValidateEnable));
                RaisePropertyChanged(nameof(CommentBackgroundColor));
            }
        }

        public int EventTypeSelectedIndex
        {
            get => _eventTypeSelectedIndex;

            set
            {
                // Out-of-range indexes above the end reset to 0. With three types, setting 5
                // stores 0. Negative values are stored as given and make IsValidateEnable false.
                // With an empty list, 0 is stored because 0 > -1.
                _eventTypeSelectedIndex = value > EventTypes.Count - 1 ? 0 : value;
                RaisePropertyChanged(nameof(EventTypeSelectedIndex));
                RaisePropertyChanged(nameof(IsValidateEnable));
                RaisePropertyChanged(nameof(ButtonValidateColor));
            }
        }

        public Color CommentBackgroundColor => HtmlExtension.EnsureValidHtml(Comment).Length <= 4096 ? Color.White : Configuration.FieldColorError;

        /// <summary>
        /// Enables validation only when the index points into a non-empty type list and the
        /// comment, after EnsureValidHtml, is at most 4096 characters. This is the same limit
        /// CommentBackgroundColor uses.
        /// </summary>
        public bool IsValidateEnable => EventTypeSelectedIndex >= 0 && EventTypeSelectedIndex <= _eventTypes.Count - 1 && _eventTypes.Count > 0
                                           && HtmlExtension.EnsureValidHtml(_comment).Length <= 4096;

        public bool IsActionRunning
        {
            get => _isActionRunning;

            set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
            }
        }

        /// <summary>
        /// When validation is enabled, the colour is the same on every platform. Only the disabled
        /// state picks a per-platform colour through DeviceHelper.OnPlatform.
        /// </summary>
        public Color ButtonValidateColor => !IsValidateEnable ? DeviceHelper.OnPlatform(Color.FromHex("8ABEDF"), Color.FromHex("1C84C6")) : Color.FromHex("1C84C6");

        private async Task Validate()
        {
            // A Left result from GetConnectedUser shows the failure alert and nothing is bound or
            // navigated.
            if ((await _userService.GetConnectedUser().RunOnThread()).IsLeft)
            {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.NewEvent, AppResources.NewEventFailed, AppResources.Ok);
            }
            else
            {
                if (_calendarDate is null)
                {
                    await CreateEventwithoutSelectedDate();
                }
                else
                {
                    CreateEventFromSelectedDate();
                }
            }
        }

        private async Task CreateEventwithoutSelectedDate()
        {
            // The handler is registered before navigation, so it is in place when the appointment
            // screen reports its result.
            BindAppointmentAdded();

            await _navigationManager.ShowCalendarForEvent();
        }

        /// <summary>
        /// IsActionRunning covers the navigation call and is reset in finally, even if
        /// ShowAddAppointmentForEvent throws. CreateEvent resets it again when it finishes.
        /// </summary>
        private async void CreateEventFromSelectedDate()
        {
            BindAppointmentAdded();
            IsActionRunning = true;
            try
            {
                await _navigationManager.ShowAddAppointmentForEvent(_calendarDate.Date, _calendarDate.Appointments);
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        private void BindAppointmentAdded()
        {
            // On a Right payload the handler tries to create the event. When creation fails, or
            // the payload is Left, it calls BindAppointmentAdded again so the handler is
            // registered anew for a retry.
            _appointmentMessagingService.BindAppointmentAdded(async (_, __) =>
            {
                if (__.IsRight)
                {
                    if (!await CreateEvent(__.R))
                    {
                        BindAppointmentAdded();
                    }
                }
                else
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.NewEvent, AppResources.NewEventFailed, AppResources.Ok);
                    BindAppointmentAdded();
                }
            });
        }

        /// <summary>
        /// Returns true only when the event was saved, and the appointment-added handler uses that
        /// result to decide whether to re-bind. Any exception, including ElementAt with an index
        /// outside _eventTypes, is caught, shows the failure alert and returns false.
        /// </summary>
        private async Task<bool> CreateEvent((Guid, DateTime, DateTime) appointment)
        {
            try
            {
                // Item1 of the tuple is looked up as a user, and a null result stops creation with
                // the failure alert.
                var trainee = await _userService.Get(appointment.Item1);
                if (trainee is null)
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.NewEvent, AppResources.NewEventFailed, AppResources.Ok);
                    return false;
                }

                var eventType = _eventTypes.ElementAt(_eventTypeSelectedIndex);

                // Item2 and Item3 of the appointment become the event's two DateTime arguments.
                // The event always starts as Planned, with a fresh Guid and the current Comment.
                var newEvent = new EventModel(Guid.NewGuid(),
                                              trainee,
                                              null,
                                              appointment.Item2,
                                              appointment.Item3,
                                              EventStatusEnum.Planned,
                                              new EventTypeSelected(eventType),
                                              Comment);

                if (await _eventService.New(newEvent))
                {
                    // The creation is broadcast before navigating back, so listeners such as the
                    // planning view can add the event.
                    _eventMessagingService.OnCreateEvent(this, newEvent);

                    _userMessageManager.Notifier.ShowSnackbar(AppResources.EventCreated);

                    await _navigationManager.ShowPrevious<Model.View.IPlanningView>();

                    return true;
                }
                else
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.NewEvent, AppResources.NewEventFailed, AppResources.Ok);
                    return false;
                }
            }
            catch (Exception)
            {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.NewEvent, AppResources.NewEventFailed, AppResources.Ok);
                return false;
            }
            finally
            {
                // Runs on every exit path, so the in-progress state and IsActionRunning are
                // cleared whether creation succeeded, failed or threw.
                _actionInProgressMessagingService.OnAction(this, false);
                IsActionRunning = false;
            }
        }
    }
}

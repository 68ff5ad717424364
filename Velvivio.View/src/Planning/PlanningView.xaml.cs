/*
 * Runs the tabbed planning screen: four child pages (to schedule, to do, in progress, done) whose
 * lists are kept in step with messages from the event, intervention, application, synchronization
 * and cache messaging services. The constructor adds the tabs and binds every subscription, and
 * Initialize must be called afterwards to give each tab's view model the connected user and to
 * build the toolbar. Message handlers move onto the main thread and then either insert a thumbnail
 * into a tab's sorted list or, when that tab's IsMustBeUpdated is set, refresh the whole tab.
 * Changing tabs and appearing refresh the visible tab, but one such refresh is skipped after a
 * cache refresh through the one-shot _ignoreRefreshAfterPageChanged flag.
 */
#pragma warning disable CA1416

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.Event;
using Velvivio.Model.Event.Status;
using Velvivio.Model.Planning;
using Velvivio.Model.Synchronization;
using Velvivio.Model.User;
using Velvivio.Model.View;
using Velvivio.Service.Intervention.Notifier;
using Velvivio.Service.Messaging.Cache;
using Velvivio.Service.Messaging.Event;
using Velvivio.Service.Messaging.Intervention;
using Velvivio.Service.Messaging.Synchronization;
using Velvivio.Service.Settings;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Planning;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Event;
using Velvivio.ViewModel.Intervention;
using Velvivio.ViewModel.Planning;
using Velvivio.ViewModel.ScheduledTask;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using StringExtension = Velvivio.Toolkit.Extensions.StringExtension;
using TaskExtension = Velvivio.Toolkit.Extensions.TaskExtension;

namespace Velvivio.View.Planning
{
    public partial class PlanningView : TabbedPage, IPlanningView
    {
        private readonly IUserMessageManager _userMessageManager;

        private readonly IUserService _userService;

        private readonly IApplicationMessagingService _applicationMessagingService;

        private readonly ISettingsService _settingsService;

        private readonly IScheduledTaskThumbnailViewModelFactory _scheduledTaskThumbnailViewModelFactory;

        private readonly IPlanningViewModel _planningViewModel;

        private readonly PlanningToScheduleView _planningToScheduleView;

        private readonly PlanningTodoView _planningTodoView;

        private readonly PlanningWipView _planningWipView;

        private readonly PlanningDoneView _planningDoneView;

        /// <summary>
        /// Created in BuildToolbar on the main thread and null until then, which is why
        /// ToggleShowAllScheduledTasks returns early while it is unset.
        /// </summary>
        private ToolbarItem _toggleShowAllScheduledTasksToolbar;

        /// <summary>
        /// A single toolbar item whose command and icon change with the synchronization sending
        /// status; it is null until BuildToolbar runs, so state-changed messages that arrive
        /// earlier are ignored.
        /// </summary>
        private ToolbarItem _showInterventionsMapOrNetworkRequestCacheToolbar;

        private bool _isAppeared;

        /// <summary>
        /// Set on Android after the first renderer-triggered refresh, so that later OnAppearing
        /// calls refresh and the first display is not refreshed twice.
        /// </summary>
        private bool _isAppearedAtLeastOnce;

        /// <summary>
        /// One-shot flag set by the cache-refresh handler; the next call to
        /// RefreshInterventionsByCurrentTabbedPage clears it and returns without refreshing.
        /// </summary>
        private bool _ignoreRefreshAfterPageChanged;

        /// <summary>
        /// Static, so one shared object is passed as the subscriber token to every Bind call made
        /// by any instance of this page.
        /// </summary>
        private static readonly object Subscriber = new object();

        public PlanningView(IPlanningViewModel planningViewModel, IScheduledTaskThumbnailViewModelFactory scheduledTaskThumbnailViewModelFactory, IUserService userService, IInterventionMessagingService interventionMessagingService, IEventMessagingService eventMessagingService, IApplicationMessagingService applicationMessagingService, ISynchronizationMessagingService synchronizationMessagingService, ICacheMessagingService cacheMessagingService, ISettingsService settingsService, IUserMessageManager userMessageManager, PlanningToScheduleView planningToScheduleView, PlanningTodoView planningTodoView, PlanningWipView planningWipView, PlanningDoneView planningDoneView)
        {
            InitializeComponent();

            _userMessageManager = userMessageManager;

            _userService = userService;

            _applicationMessagingService = applicationMessagingService;

            _settingsService = settingsService;

            _scheduledTaskThumbnailViewModelFactory = scheduledTaskThumbnailViewModelFactory;

            _planningViewModel = planningViewModel;

            _planningToScheduleView = planningToScheduleView;

            _planningTodoView = planningTodoView;

            _planningWipView = planningWipView;

            _planningDoneView = planningDoneView;

            // The badge colour is set only on Android; other platforms keep the plugin default.
            if (Device.RuntimePlatform == Device.Android)
            {
                _planningTodoView.SetValue(Plugin.Badge.Abstractions.TabBadge.BadgeColorProperty, Color.FromHex("D42A28"));
            }

            // The order of these Add calls is the tab order: to schedule, to do, in progress,
            // done.
            Children.Add(_planningToScheduleView);

            Children.Add(_planningTodoView);

            Children.Add(_planningWipView);

            Children.Add(_planningDoneView);

            BindingContext = _planningViewModel;

            // CurrentPage is set before CurrentPageChanged is subscribed, so picking the to-do tab
            // here does not start a refresh.
            CurrentPage = _planningTodoView;

            // Created here so the toggle toolbar item built later in BuildToolbar has a command to
            // bind to.
            ToggleShowAllScheduledTasksCommand = new AsyncCommand(ToggleShowAllScheduledTasks);

            CurrentPageChanged += OnCurrentPageChanged;

            // On event creation the thumbnail is built and initialized first, and only afterwards
            // checked against the to-do tab's date, so an event on another day is initialized and
            // then discarded.
            eventMessagingService.BindCreateEvent(Subscriber, async (_, arg) =>
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    var viewModel = _scheduledTaskThumbnailViewModelFactory.CreateViewModel(arg);

                    // The factory result is used only when it is an EventThumbnailViewModel; any
                    // other type leaves the lists unchanged.
                    if (viewModel is EventThumbnailViewModel thumbnailViewModel)
                    {
                        await thumbnailViewModel.Initialize();
                        thumbnailViewModel.UpdateUi();

                        if (!_planningTodoView.ViewModel.Date.IsSameDay(arg.StartDateTime))
                        {
                            return;
                        }

                        // A tab whose list is current gets the thumbnail inserted in start-time
                        // order; a tab flagged as stale is reloaded instead, because inserting
                        // into an outdated list would mix old and new entries.
                        if (!_planningTodoView.IsMustBeUpdated)
                        {
                            _planningTodoView.ViewModel.ScheduledTasksList.AddSorted(thumbnailViewModel, vm => vm.SortTaskByStartDateTime());

                            // Moves the user from the to-schedule tab to the to-do tab, where the
                            // new event appears; the in-progress and done tabs are left as they
                            // are.
                            if (CurrentPage == _planningToScheduleView)
                            {
                                CurrentPage = _planningTodoView;
                            }
                        }
                        else
                        {
                            await _planningTodoView.ViewModel.RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Notify);
                        }
                    }
                });
            });

            // On event update the visible tab's thumbnails are re-initialized first, and then
            // UpdateEvent routes the change by the event's status transition.
            eventMessagingService.BindUpdateEvent(Subscriber, async (_, arg) =>
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    await InitializeScheduledTask();

                    await UpdateEvent(arg);;
                });
            });

            // A deleted event is removed only from the to-do list; the other tabs are not touched.
            eventMessagingService.BindDeleteEvent(Subscriber, async (_, arg) =>
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    _planningTodoView.ViewModel.RemoveEvent(arg);
                });
            });

            // On intervention creation the target tab depends on the appointment: with no current
            // appointment it goes to to-schedule, with Planned to to-do, with Started to
            // in-progress, and any other status changes nothing.
            interventionMessagingService.BindCreateIntervention(Subscriber, async (_, arg) =>
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    if (arg.CurrentAppointment.IsEmpty)
                    {
                        if (_planningToScheduleView.IsMustBeUpdated)
                        {
                            // When the tab is stale and already visible it is refreshed here; when
                            // it is not visible, setting CurrentPage fires OnCurrentPageChanged,
                            // which refreshes it with Focus.
                            if (CurrentPage == _planningToScheduleView)
                            {
                                await _planningToScheduleView.ViewModel.RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Notify);
                            }
                            else
                            {
                                CurrentPage = _planningToScheduleView;
                            }
                        }
                        else
                        {
                            var viewModel = _scheduledTaskThumbnailViewModelFactory.CreateViewModel(arg);

                            if (viewModel is InterventionThumbnailViewModel thumbnailViewModel)
                            {
                                await thumbnailViewModel.Initialize();
                                thumbnailViewModel.UpdateUi();
                                _planningToScheduleView.ViewModel.ScheduledTasksList.AddSorted(thumbnailViewModel, vm => vm.SortTaskByStartDateTime());

                                // Switches to the to-schedule tab even if it was already shown; no
                                // page-changed event fires in that case.
                                CurrentPage = _planningToScheduleView;
                            }
                        }
                    }
                    else
                    {
                        switch (arg.CurrentAppointment.Status)
                        {
                            case AppointmentStatusEnum.Planned:
                                {
                                    // For example, a Planned appointment starting tomorrow while
                                    // the to-do tab shows today returns here without creating a
                                    // thumbnail.
                                    if (!_planningTodoView.ViewModel.Date.IsSameDay(arg.CurrentAppointment.StartDateTime))
                                    {
                                        return;
                                    }

                                    if (_planningTodoView.IsMustBeUpdated)
                                    {
                                        if (CurrentPage == _planningTodoView)
                                        {
                                            await _planningTodoView.ViewModel.RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Notify);
                                        }
                                        else
                                        {
                                            CurrentPage = _planningTodoView;
                                        }
                                    }
                                    else
                                    {
                                        var viewModel = _scheduledTaskThumbnailViewModelFactory.CreateViewModel(arg);

                                        if (viewModel is InterventionThumbnailViewModel thumbnailViewModel)
                                        {
                                            await thumbnailViewModel.Initialize();
                                            thumbnailViewModel.UpdateUi();

                                            _planningTodoView.ViewModel.ScheduledTasksList.AddSorted(thumbnailViewModel, vm => vm.SortTaskByStartDateTime());

                                            CurrentPage = _planningTodoView;
                                        }
                                    }
                                }
                                break;
                            case AppointmentStatusEnum.Started:
                                {
                                    // The in-progress tab is matched against the appointment's
                                    // start day in the same way, so a started appointment from
                                    // another day is not shown.
                                    if (!_planningWipView.ViewModel.Date.IsSameDay(arg.CurrentAppointment.StartDateTime))
                                    {
                                        return;
                                    }

                                    if (_planningWipView.IsMustBeUpdated)
                                    {
                                        if (CurrentPage == _planningWipView)
                                        {
                                            await _planningWipView.ViewModel.RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Notify);
                                        }
                                        else
                                        {
                                            CurrentPage = _planningWipView;
                                        }
                                    }
                                    else
                                    {
                                        var viewModel = _scheduledTaskThumbnailViewModelFactory.CreateViewModel(arg);

                                        if (viewModel is InterventionThumbnailViewModel thumbnailViewModel)
                                        {
                                            await thumbnailViewModel.Initialize();
                                            thumbnailViewModel.UpdateUi();

                                            _planningWipView.ViewModel.ScheduledTasksList.AddSorted(thumbnailViewModel, vm => vm.SortTaskByStartDateTime());

                                            CurrentPage = _planningWipView;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                });
            });

            // The update payload is ignored; after the visible tab's thumbnails are
            // re-initialized, all four tabs are reloaded in UpdateIntervention.
            interventionMessagingService.BindUpdateIntervention(Subscriber, async (_, __) =>
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    await InitializeScheduledTask();

                    await UpdateIntervention();
                });
            });

            // Refreshes only when the to-do tab is visible and the page has appeared; otherwise
            // the next tab change or appearance performs the refresh.
            applicationMessagingService.BindNewTodoTasks(Subscriber, _ =>
            {
                if (CurrentPage == _planningTodoView && _isAppeared)
                {
                    RefreshInterventionsByCurrentTabbedPage();
                }
            });

            applicationMessagingService.BindNotifyNewTodoTasks(Subscriber, (_, arg) =>
            {
                SetBadge(arg);
            });

            // Rebinds the existing toolbar item in place with the same mapping BuildToolbar uses:
            // Error gives the cache command with the red upload icon, Incomplete gives the cache
            // command with the orange icon, and every other status gives the map command.
            synchronizationMessagingService.BindStateChanged(Subscriber, (_, state) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (_showInterventionsMapOrNetworkRequestCacheToolbar is null)
                    {
                        return;
                    }

                    switch (state.SendingStatus)
                    {
                        case SynchronizationStatusEnum.Error:
                            _showInterventionsMapOrNetworkRequestCacheToolbar.Command = _planningViewModel.ShowNetworkRequestCacheCommand;
                            _showInterventionsMapOrNetworkRequestCacheToolbar.IconImageSource = "fa_cloud_upload_red.png";
                            break;
                        case SynchronizationStatusEnum.Incomplete:
                            _showInterventionsMapOrNetworkRequestCacheToolbar.Command = _planningViewModel.ShowNetworkRequestCacheCommand;
                            _showInterventionsMapOrNetworkRequestCacheToolbar.IconImageSource = "fa_cloud_upload_orange.png";
                            break;
                        default:
                            _showInterventionsMapOrNetworkRequestCacheToolbar.Command = _planningViewModel.ShowInterventionsMapCommand;
                            _showInterventionsMapOrNetworkRequestCacheToolbar.IconImageSource = "fa_map_marker.png";
                            break;
                    }
                });
            });

            // Reloads all four tabs in parallel with the default refresh type, without first
            // moving to the main thread, and only then clears the busy flags and selects the tab
            // named by the argument.
            cacheMessagingService.BindRefreshCache(Subscriber, async (_, arg) =>
            {
                await Task.WhenAll(
                    _planningToScheduleView.ViewModel.RefreshScheduledTasks(),
                    _planningTodoView.ViewModel.RefreshScheduledTasks(),
                    _planningWipView.ViewModel.RefreshScheduledTasks(),
                    _planningDoneView.ViewModel.RefreshScheduledTasks()
                );

                // The flag is set before the tab switch below, so the page-changed refresh that
                // would follow the reload just done is skipped. If the chosen tab is already
                // current, or the argument matches no case, no page change fires and the flag
                // stays set until the next refresh request consumes it.
                if (arg != PlanningViewEnum.Done)
                {
                    _ignoreRefreshAfterPageChanged = true;
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    // IsActionRunning is cleared on every tab only after all four reloads have
                    // completed.
                    _planningToScheduleView.ViewModel.IsActionRunning = false;
                    _planningTodoView.ViewModel.IsActionRunning = false;
                    _planningWipView.ViewModel.IsActionRunning = false;
                    _planningDoneView.ViewModel.IsActionRunning = false;

                    switch (arg)
                    {
                        case PlanningViewEnum.ScheduledTasksToPlan:
                            CurrentPage = _planningToScheduleView;
                            break;
                        case PlanningViewEnum.ScheduledTasksToDo:
                            CurrentPage = _planningTodoView;
                            break;
                        case PlanningViewEnum.ScheduledTasksInProgress:
                            CurrentPage = _planningWipView;
                            break;
                        case PlanningViewEnum.ScheduledTasksDone:
                            CurrentPage = _planningDoneView;
                            break;
                    }
                });
            });
        }

        /// <summary>
        /// Bound to the toggle toolbar item; it runs ToggleShowAllScheduledTasks.
        /// </summary>
        private IAsyncCommand ToggleShowAllScheduledTasksCommand { get; }

        /// <summary>
        /// Reads the connected user; only a successful (IsRight) result is copied to the four tab
        /// view models. A failed lookup still builds the toolbar, treating the user as
        /// non-administrator.
        /// </summary>
        public async Task Initialize()
        {
            var connectedUser = await _userService.GetConnectedUser();

            if (connectedUser.IsRight)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _planningToScheduleView.ViewModel.ConnectedUser = connectedUser.R;
                    _planningTodoView.ViewModel.ConnectedUser = connectedUser.R;
                    _planningWipView.ViewModel.ConnectedUser = connectedUser.R;
                    _planningDoneView.ViewModel.ConnectedUser = connectedUser.R;
                });
            }

            // The stored synchronization state chooses the first command and icon of the
            // map-or-cache toolbar item; later changes arrive through the state-changed
            // subscription.
            var synchronizationState = await _settingsService.GetSynchronizationState();

            BuildToolbar(connectedUser.IsRight && connectedUser.R.IsAdministrator, synchronizationState);
        }

        /* Override methods */

        protected override void OnAppearing()
        {
            _isAppeared = true;

            base.OnAppearing();

            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    {
                        if (_isAppearedAtLeastOnce)
                        {
                            RefreshInterventionsByCurrentTabbedPage();
                        }
                    }
                    break;
                case Device.iOS:
                    {
                        RefreshInterventionsByCurrentTabbedPage();
                    }
                    break;
            }
        }

        protected override void OnDisappearing()
        {
            _isAppeared = false;

            base.OnDisappearing();
        }

        /// <summary>
        /// On Android, a Renderer property change while the page has appeared triggers the first
        /// refresh and enables refreshes from later OnAppearing calls. The name is compared without
        /// regard to case.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (Device.RuntimePlatform == Device.Android && StringExtension.TryEquals(propertyName, "Renderer", StringComparison.OrdinalIgnoreCase) && _isAppeared)
            {
                RefreshInterventionsByCurrentTabbedPage();

                _isAppearedAtLeastOnce = true;
            }
        }

        /* private method */

        private void BuildToolbar(bool isUserIsAdmin, ISynchronizationState synchronizationState)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _toggleShowAllScheduledTasksToolbar = new ToolbarItem
                {
                    Command = ToggleShowAllScheduledTasksCommand,
                    IconImageSource = Toolkit.AppSettings.AdvancedSettings.ShowAllScheduledTasksEnabled ? "fa_users.png" : "fa_user.png",
                    Order = ToolbarItemOrder.Primary
                };

                var showInfoToolbar = new ToolbarItem
                {
                    Command = _planningViewModel.ShowChangelogCommand,
                    IconImageSource = "fa_info_circle.png",
                    Order = ToolbarItemOrder.Primary
                };

                // Error and Incomplete both bind the network request cache command and differ only
                // in icon; any other status, including an unknown one, binds the interventions
                // map.
                _showInterventionsMapOrNetworkRequestCacheToolbar = synchronizationState.SendingStatus switch
                {
                    SynchronizationStatusEnum.Error   => new ToolbarItem
                                                           {
                                                               Command = _planningViewModel.ShowNetworkRequestCacheCommand,
                                                               IconImageSource = "fa_cloud_upload_red.png",
                                                               Order = ToolbarItemOrder.Primary
                                                           },
                    SynchronizationStatusEnum.Incomplete => new ToolbarItem
                                                               {
                                                                   Command = _planningViewModel.ShowNetworkRequestCacheCommand,
                                                                   IconImageSource = "fa_cloud_upload_orange.png",
                                                                   Order = ToolbarItemOrder.Primary
                                                               },
                    _                                       => new ToolbarItem
                                                               {
                                                                   Command = _planningViewModel.ShowInterventionsMapCommand,
                                                                   IconImageSource = "fa_map_marker.png",
                                                                   Order = ToolbarItemOrder.Primary
                                                               }
                };

                ToolbarItems.Clear();

                if (isUserIsAdmin)
                {
                    ToolbarItems.Add(_toggleShowAllScheduledTasksToolbar);
                    ToolbarItems.Add(_showInterventionsMapOrNetworkRequestCacheToolbar);
                }
                else
                {
                    ToolbarItems.Add(showInfoToolbar);
                    ToolbarItems.Add(_showInterventionsMapOrNetworkRequestCacheToolbar);
                }
            });
        }

        /// <summary>
        /// Flips the global show-all setting, updates the toggle icon, reloads the visible tab with
        /// Manual and marks the other tabs to reload when next shown. The to-schedule tab is never
        /// reloaded or marked by this method.
        /// </summary>
        private async Task ToggleShowAllScheduledTasks()
        {
            if (_toggleShowAllScheduledTasksToolbar is null)
            {
                return;
            }

            // The new value is computed before the write, so the icon below matches the stored
            // setting: enabled shows fa_users, disabled shows fa_user.
            var isEnabled = !Toolkit.AppSettings.AdvancedSettings.ShowAllScheduledTasksEnabled;

            Toolkit.AppSettings.AdvancedSettings.ShowAllScheduledTasksEnabled = isEnabled;

            await Device.InvokeOnMainThreadAsync(async () =>
            {
                _toggleShowAllScheduledTasksToolbar.IconImageSource = isEnabled ? "fa_users.png" : "fa_user.png";

                // For example, on the to-schedule tab nothing reloads now, and the to-do,
                // in-progress and done tabs are marked to reload when next displayed.
                if (CurrentPage == _planningToScheduleView)
                {
                    _planningTodoView.ViewModel.ForceRefreshAtNextDisplay();
                    _planningWipView.ViewModel.ForceRefreshAtNextDisplay();
                    _planningDoneView.ViewModel.ForceRefreshAtNextDisplay();
                }
                else if (CurrentPage == _planningTodoView)
                {
                    await _planningTodoView.ViewModel.RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Manual);
                    _planningWipView.ViewModel.ForceRefreshAtNextDisplay();
                    _planningDoneView.ViewModel.ForceRefreshAtNextDisplay();
                }
                else if (CurrentPage == _planningWipView)
                {
                    await _planningWipView.ViewModel.RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Manual);
                    _planningTodoView.ViewModel.ForceRefreshAtNextDisplay();
                    _planningDoneView.ViewModel.ForceRefreshAtNextDisplay();
                }
                else if (CurrentPage == _planningDoneView)
                {
                    await _planningDoneView.ViewModel.RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Manual);
                    _planningTodoView.ViewModel.ForceRefreshAtNextDisplay();
                    _planningWipView.ViewModel.ForceRefreshAtNextDisplay();
                }
            });
        }

        /// <summary>
        /// Updates both the to-do tab badge and the application badge on the main thread.
        /// </summary>
        private void SetBadge(int nbNewTodoInterventions)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // A count of zero or less gives an empty badge text, while the app badge still
                // receives the raw count.
                var nbNewTodoInterventionsText = nbNewTodoInterventions > 0 ? nbNewTodoInterventions.ToString() : String.Empty;

                _planningTodoView.SetValue(Plugin.Badge.Abstractions.TabBadge.BadgeTextProperty, nbNewTodoInterventionsText);

                _userMessageManager.AppBadge.SetBadge(nbNewTodoInterventions);
            });
        }

        /// <summary>
        /// Every tab change, including those made in code by the message handlers, goes through the
        /// same refresh routine.
        /// </summary>
        private void OnCurrentPageChanged(object sender, EventArgs e)
        {
            RefreshInterventionsByCurrentTabbedPage();
        }

        /// <summary>
        /// Consumes the one-shot skip flag first; otherwise it starts a refresh of the visible
        /// tab's page without awaiting it. The to-do tab uses Notify when NewTodoTasksNotifier
        /// reports new tasks and Focus when it does not.
        /// </summary>
        private void RefreshInterventionsByCurrentTabbedPage()
        {
            if (_ignoreRefreshAfterPageChanged)
            {
                _ignoreRefreshAfterPageChanged = false;

                return;
            }

            if (CurrentPage == _planningToScheduleView)
            {
                _planningToScheduleView.RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Focus).RunOnThread();
            }
            else if (CurrentPage == _planningTodoView)
            {
                if (NewTodoTasksNotifier.IsNewTodoTasks)
                {
                    _planningTodoView.RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Notify).RunOnThread();
                }
                else
                {
                    _planningTodoView.RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Focus).RunOnThread();
                }
            }
            else if (CurrentPage == _planningWipView)
            {
                _planningWipView.RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Focus).RunOnThread();
            }
            else if (CurrentPage == _planningDoneView)
            {
                _planningDoneView.RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Focus).RunOnThread();
            }
        }

        /// <summary>
        /// Only transitions from Planned are handled: Planned to Planned updates the to-do tab,
        /// Planned to Ended moves the event to the done tab, and Planned to Cancelled removes it.
        /// The count of new to-do items is then published on the service whose NotifyNewTodoTasks
        /// subscription in the constructor calls SetBadge.
        /// </summary>
        private async Task UpdateEvent(IEvent @event)
        {
            switch (@event.Status)
            {
                case EventStatusEnum.Planned:
                {
                    if (@event.PreviousStatus == EventStatusEnum.Planned)
                    {
                        await UpdatePlannedView(@event);
                    }
                    break;
                }
                case EventStatusEnum.Ended:
                {
                    if (@event.PreviousStatus == EventStatusEnum.Planned)
                    {
                        var result = _planningTodoView.ViewModel.RemoveEvent(@event.Id);

                        // A false result means the event was not in the to-do list; the done tab
                        // is left unchanged and the method returns before publishing the count.
                        if (!result)
                        {
                            return;
                        }

                        await UpdateDoneView(@event);
                    }
                    break;

                }
                case EventStatusEnum.Cancelled:
                {
                    if (@event.PreviousStatus == EventStatusEnum.Planned)
                    {
                        _planningTodoView.ViewModel.RemoveEvent(@event.Id);
                    }
                    break;
                }
            }

            _applicationMessagingService.OnNotifyNewTodoTasks(this, _planningTodoView.ViewModel.ScheduledTasksList.Count(x => x.IsNew));
        }

        /// <summary>
        /// Reloads all four tabs in parallel with Notify and then publishes the number of new to-do
        /// items, so the badge reflects the reloaded list.
        /// </summary>
        private async Task UpdateIntervention()
        {
            await Task.WhenAll(
                _planningToScheduleView.ViewModel.RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Notify).RunOnThread(),
                _planningTodoView.ViewModel.RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Notify).RunOnThread(),
                _planningWipView.ViewModel.RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Notify).RunOnThread(),
                _planningDoneView.ViewModel.RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Notify).RunOnThread()
            );

            _applicationMessagingService.OnNotifyNewTodoTasks(this, _planningTodoView.ViewModel.ScheduledTasksList.Count(x => x.IsNew));
        }

        /// <summary>
        /// Updates the to-do tab in place when it shows the event's start day and is current: an
        /// unknown event is created, initialized and inserted, and a known one is redrawn and moved
        /// to its sorted position. Otherwise the tab is reset to today and reloaded. For example,
        /// with the tab on yesterday and an event starting today, Date becomes DateTime.Now and the
        /// whole list reloads.
        /// </summary>
        private async Task UpdatePlannedView(IEvent @event)
        {
            var viewModel = _planningTodoView.ViewModel;

            if (viewModel.Date.IsSameDay(@event.StartDateTime) && !_planningTodoView.IsMustBeUpdated)
            {
                // The existing thumbnail is found by event id; entries of other thumbnail types
                // are skipped by OfType.
                var thumbnailViewModel = viewModel.ScheduledTasksList.OfType<EventThumbnailViewModel>().FirstOrDefault(i => i.Event.Id == @event.Id);

                if (thumbnailViewModel is null)
                {
                    // The as cast yields null when the factory returns another thumbnail type, and
                    // then nothing is added.
                    thumbnailViewModel = _scheduledTaskThumbnailViewModelFactory.CreateViewModel(@event) as EventThumbnailViewModel;

                    if (thumbnailViewModel is not null)
                    {
                        await thumbnailViewModel.Initialize();
                        thumbnailViewModel.UpdateUi();

                        viewModel.ScheduledTasksList.AddSorted(thumbnailViewModel, vm => vm.SortTaskByStartDateTime());
                    }
                }
                else
                {
                    thumbnailViewModel.UpdateUi();

                    // Re-sorts only this item, because UpdateUi may have changed the start time it
                    // is sorted by.
                    viewModel.ScheduledTasksList.Sort(thumbnailViewModel, vm => vm.SortTaskByStartDateTime());
                }
            }
            else
            {
                viewModel.Date = DateTime.Now;

                await _planningTodoView.ViewModel.RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Notify).RunOnThread();
            }
        }

        /// <summary>
        /// Same steps as UpdatePlannedView for the done tab, except that the tab's date is compared
        /// with today rather than with the event's start, so an ended event is inserted in place
        /// only while the done tab shows today.
        /// </summary>
        private async Task UpdateDoneView(IEvent @event)
        {
            var viewModel = _planningDoneView.ViewModel;

            if (viewModel.Date.IsSameDay(DateTime.Now) && !_planningDoneView.IsMustBeUpdated)
            {
                var thumbnailViewModel = viewModel.ScheduledTasksList.OfType<EventThumbnailViewModel>().FirstOrDefault(i => i.Event.Id == @event.Id);

                if (thumbnailViewModel is null)
                {
                    thumbnailViewModel = _scheduledTaskThumbnailViewModelFactory.CreateViewModel(@event) as EventThumbnailViewModel;

                    if (thumbnailViewModel is not null)
                    {
                        await thumbnailViewModel.Initialize();
                        thumbnailViewModel.UpdateUi();

                        viewModel.ScheduledTasksList.AddSorted(thumbnailViewModel, vm => vm.SortTaskByStartDateTime());
                    }
                }
                else
                {
                    thumbnailViewModel.UpdateUi();

                    viewModel.ScheduledTasksList.Sort(thumbnailViewModel, vm => vm.SortTaskByStartDateTime());
                }
            }
            else
            {
                // Any other day, or a stale tab, resets the done tab to today and reloads it with
                // Notify.
                viewModel.Date = DateTime.Now;

                await _planningDoneView.ViewModel.RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Notify).RunOnThread();
            }
        }

        /// <summary>
        /// Re-initializes every thumbnail on the visible tab in parallel, on a thread-pool task,
        /// before the update handlers apply their changes.
        /// </summary>
        private async Task InitializeScheduledTask()
        {
            // Stays empty when no tab matches CurrentPage, so the initialization below completes
            // at once.
            var scheduledTaskList = new List<ScheduledTaskThumbnailViewModel>();

            if (CurrentPage == _planningToScheduleView)
            {
                scheduledTaskList = _planningToScheduleView.ViewModel.ScheduledTasksList.ToList();
            }
            else if (CurrentPage == _planningTodoView)
            {
                scheduledTaskList = _planningTodoView.ViewModel.ScheduledTasksList.ToList();
            }
            else if (CurrentPage == _planningWipView)
            {
                scheduledTaskList = _planningWipView.ViewModel.ScheduledTasksList.ToList();
            }
            else if (CurrentPage == _planningDoneView)
            {
                scheduledTaskList = _planningDoneView.ViewModel.ScheduledTasksList.ToList();
            }

            // The list is a ToList snapshot, so items added to or removed from the tab's
            // collection during initialization do not affect this enumeration.
            await Task.Run(() => Task.WhenAll(scheduledTaskList.Select(x => x.Initialize())));
        }
    }
}

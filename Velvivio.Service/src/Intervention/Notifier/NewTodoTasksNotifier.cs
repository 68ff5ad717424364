/*
 * Checks for newly assigned to-do scheduled tasks and alerts the user. Its shared state
 * (CurrentTodoTasks, IsNewTodoTasks, CurrentDate) is static, so every instance and outside code
 * see the same values, each behind its own lock. Notify returns quietly without internet, without
 * a connected user, or when the task fetch fails. Otherwise it counts fetched tasks that are
 * absent from CurrentTodoTasks or marked IsNew there. It raises in-app messages only when
 * CurrentDate matches today, and shows a system notification whenever the app is not in the
 * foreground. Notify reads CurrentTodoTasks and CurrentDate but never assigns them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.Model.Event;
using Velvivio.Model.Intervention;
using Velvivio.Model.ScheduledTask;
using Velvivio.Model.User;
using Velvivio.Service.Manager;
using Velvivio.Service.ScheduledTask;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.UserMessage.Notification;
using Xamarin.Essentials;
using static Velvivio.Resource.AppResources;

namespace Velvivio.Service.Intervention.Notifier
{
    public class NewTodoTasksNotifier : INewTodoTasksNotifier
    {
        /// <summary>
        /// Each field has its own lock object, so reading one property never waits on another.
        /// </summary>
        private static readonly object SyncTodoTasks = new object();
        private static readonly object SyncIsNewTodoTasks = new object();
        private static readonly object SyncCurrentDate = new object();

        /// <summary>
        /// The lock covers only swapping the list reference. The getter hands out the list itself,
        /// so enumerating or changing its contents happens outside the lock.
        /// </summary>
        private static IList<IScheduledTaskNewed> _currentTodoTasks = new List<IScheduledTaskNewed>();
        private static bool _isNewTodoTasks;
        /// <summary>
        /// CurrentDate starts at DateTime.MinValue, so the in-app branch in Notify stays off until
        /// CurrentDate is assigned a date that IsSameDay matches with now.
        /// </summary>
        private static DateTime _currentDate = DateTime.MinValue;

        private readonly IUserService _userService;
        private readonly IScheduledTaskService _scheduledTaskService;
        private readonly IApplicationMessagingService _applicationMessagingService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly IApplicationStateManager _applicationStateManager;

        public NewTodoTasksNotifier(IUserService userService,
                                    IScheduledTaskService scheduledTaskService,
                                    IApplicationMessagingService applicationMessagingService,
                                    IUserMessageManager userMessageManager,
                                    IApplicationStateManager applicationStateManager)
        {
            _userService = userService;
            _scheduledTaskService = scheduledTaskService;
            _applicationMessagingService = applicationMessagingService;
            _userMessageManager = userMessageManager;
            _applicationStateManager = applicationStateManager;
        }

        public static IList<IScheduledTaskNewed> CurrentTodoTasks
        {
            get
            {
                lock (SyncTodoTasks)
                {
                    return _currentTodoTasks;
                }
            }
            set
            {
                lock (SyncTodoTasks)
                {
                    _currentTodoTasks = value;
                }
            }
        }

        public static bool IsNewTodoTasks
        {
            get
            {
                lock (SyncIsNewTodoTasks)
                {
                    return _isNewTodoTasks;
                }
            }
            set
            {
                lock (SyncIsNewTodoTasks)
                {
                    _isNewTodoTasks = value;
                }
            }
        }

        public static DateTime CurrentDate
        {
            get
            {
                lock (SyncCurrentDate)
                {
                    return _currentDate;
                }
            }
            set
            {
                lock (SyncCurrentDate)
                {
                    _currentDate = value;
                }
            }
        }

        public async Task Notify()
        {
            // Only Internet and ConstrainedInternet count as connected. Any other access level
            // ends the check with no notification.
            if (!Connectivity.NetworkAccess.IsIn(NetworkAccess.Internet, NetworkAccess.ConstrainedInternet))
            {
                return;
            }

            var user = await _userService.GetConnectedUser();
            if (user.IsLeft)
            {
                return;
            }

            var currentDate = DateTime.Now;
            // An empty Left is passed as the third argument. Item2 of the Right result is the list
            // of fetched tasks that gets counted below.
            var todoTasksResult = await _scheduledTaskService.GetToDoScheduledTasks(user.R, currentDate, Either.Left<Tuple<int, int>>());
            if (todoTasksResult.IsLeft)
            {
                return;
            }

            // Example: CurrentTodoTasks holds T1 (IsNew false) and T2 (IsNew true), and the fetch
            // returns T1, T2 and T3. T1 is not counted, while T2 and T3 are, giving 2. Tasks that
            // are neither interventions nor events are never counted. The property pattern is
            // false when FirstOrDefault finds nothing.
            var newTodoTasksCount = todoTasksResult.R.Item2
                                                   .Count(scheduledTask => scheduledTask switch
                                                   {
                                                       IIntervention intervention => CurrentTodoTasks.All(y => y.Id != intervention.Id)
                                                                                     || CurrentTodoTasks.FirstOrDefault(y => y.Id == intervention.Id) is {IsNew: true},
                                                       IEvent evt => CurrentTodoTasks.All(y => y.Id != evt.Id)
                                                                     || CurrentTodoTasks.FirstOrDefault(y => y.Id == evt.Id) is {IsNew: true},
                                                       _ => false
                                                   });
            if (newTodoTasksCount > 0)
            {
                // The flag is set before both messages are raised, so their handlers already see
                // IsNewTodoTasks as true.
                if (CurrentDate.IsSameDay(currentDate))
                {
                    IsNewTodoTasks = true;
                    _applicationMessagingService.OnNotifyNewTodoTasks(this, newTodoTasksCount);
                    _applicationMessagingService.OnNewTodoTasks(this);
                }

                // This check does not depend on the date test above. A background app gets a
                // system notification even when CurrentDate is not today.
                if (!_applicationStateManager.IsForeground)
                {
                    // The previous default notification is dismissed first, so repeated checks
                    // replace it instead of stacking.
                    _userMessageManager.Notifier.DismissSystem(NotificationTypeEnum.Default);
                    // Exactly one new task uses the singular resource text. Larger counts are
                    // formatted into the plural text.
                    var content = newTodoTasksCount == 1 ? NewInterventionIsAvailable : string.Format(NewInterventionsAreAvailable, newTodoTasksCount);
                    await _userMessageManager.Notifier.ShowSystem("Velvivio", content, NotificationTypeEnum.Default);
                }
            }
        }
    }
}

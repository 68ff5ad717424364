/*
 * Builds a user's to-do or done task list for a date by merging interventions from the
 * intervention service with events from the event service, then sorting the merged list by one
 * date key. Each method fetches interventions first and returns the first error string it meets as
 * Left. Events are fetched only when the ShowEventsEnabled setting is on and the range is Left or
 * its first value is 0. Any other range yields interventions alone. The boolean in the
 * intervention result is passed through unchanged beside the merged list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Event;
using Velvivio.Model.Intervention;
using Velvivio.Model.ScheduledTask;
using Velvivio.Model.User;
using Velvivio.Service.Event;
using Velvivio.Service.Intervention;
using Velvivio.Toolkit;
using MoreLinq.Experimental;

namespace Velvivio.Service.ScheduledTask
{
    public class ScheduledTaskService : IScheduledTaskService
    {
        private readonly IInterventionService _interventionService;
        private readonly IEventService _eventService;

        public ScheduledTaskService(IInterventionService interventionService, IEventService eventService)
        {
            _interventionService = interventionService;
            _eventService = eventService;
        }

        public async Task<IEither<string, (bool, IList<IScheduledTask>)>> GetToDoScheduledTasks(IUser connectedUser, DateTime date, IRight<Tuple<int, int>> range)
        {
            IEither<string, (bool, IList<IScheduledTask>)> interventions = await _interventionService.GetToDoInterventions(connectedUser, date, range);
            if (interventions.IsLeft)
            {
                return Either.Left<string, (bool, IList<IScheduledTask>)>(interventions.L);
            }

            // An empty Right list stands in when events are skipped, so the merge below needs no
            // special case.
            IEither<string, IList<IScheduledTask>> events = Either.Right<string, IList<IScheduledTask>>(new List<IScheduledTask>());
            if (Toolkit.AppSettings.AdvancedSettings.ShowEventsEnabled)
            {
                // For example, a range of (0, 20) loads events, while (20, 20) does not.
                if (range.IsLeft || range.R.Item1 == 0)
                {
                    events = await _eventService.GetToDoEvents(connectedUser, date);
                    if (events.IsLeft)
                    {
                        return Either.Left<string, (bool, IList<IScheduledTask>)>(events.L);
                    }
                }
            }

            IEnumerable<IScheduledTask> interventionTasks = (interventions.R.Item2).Cast<IScheduledTask>();
            IEnumerable<IScheduledTask> eventTasks = (events.R).Cast<IScheduledTask>();
            // LINQ OrderBy is stable, so tasks with equal keys keep interventions ahead of events.
            List<IScheduledTask> scheduledTasks = interventionTasks.Concat(eventTasks).OrderBy(OrderedScheduledTask).ToList();
            // Item1 comes from the intervention result only; the events fetched do not affect it.
            return Either.Right<string, (bool, IList<IScheduledTask>)>((interventions.R.Item1, scheduledTasks));
        }

        /// <summary>
        /// Follows the same steps as GetToDoScheduledTasks, but calls the done variants of both
        /// services.
        /// </summary>
        public async Task<IEither<string, (bool, IList<IScheduledTask>)>> GetDoneScheduledTasks(IUser connectedUser, DateTime date, IRight<Tuple<int, int>> range)
        {
            IEither<string, (bool, IList<IScheduledTask>)> interventions = await _interventionService.GetDoneInterventions(connectedUser, date, range);
            if (interventions.IsLeft)
            {
                return Either.Left<string, (bool, IList<IScheduledTask>)>(interventions.L);
            }

            IEither<string, IList<IScheduledTask>> events = Either.Right<string, IList<IScheduledTask>>(new List<IScheduledTask>());
            if (Toolkit.AppSettings.AdvancedSettings.ShowEventsEnabled)
            {
                if (range.IsLeft || range.R.Item1 == 0)
                {
                    events = await _eventService.GetDoneEvents(connectedUser, date);
                    if (events.IsLeft)
                    {
                        return Either.Left<string, (bool, IList<IScheduledTask>)>(events.L);
                    }
                }
            }

            IEnumerable<IScheduledTask> interventionTasks = (interventions.R.Item2).Cast<IScheduledTask>();
            IEnumerable<IScheduledTask> eventTasks = (events.R).Cast<IScheduledTask>();
            List<IScheduledTask> scheduledTasks = interventionTasks.Concat(eventTasks).OrderBy(OrderedScheduledTask).ToList();
            return Either.Right<string, (bool, IList<IScheduledTask>)>((interventions.R.Item1, scheduledTasks));
        }

        /// <summary>
        /// Gives the sort key. Interventions use InterventionService.OrderedIntervention, and
        /// events use their start time. Any other task gets DateTime.MinValue, so it sorts first.
        /// </summary>
        private static DateTime OrderedScheduledTask(IScheduledTask task)
        {
            return task switch
            {
                IIntervention intervention => InterventionService.OrderedIntervention(intervention),
                IEvent aEvent => aEvent.StartDateTime,
                _ => DateTime.MinValue
            };
        }
    }
}

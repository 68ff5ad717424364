/*
 * Reads scheduled events from the local event cache and sends event changes to the server, copying
 * each accepted change into the cache. Every write gets the server URI from settings, calls the
 * event request, and touches the cache only when that call returns true, so a failed request
 * leaves the cache unchanged. Reads build a LINQ expression over EventRaw rows and pass it to the
 * cache's Select. BuildEvent then turns each matching row into an event model and looks up the
 * event's user.
 */
using Velvivio.DataSource.Cache.Event;
using Velvivio.DataSource.Event;
using Velvivio.Model.Event;
using Velvivio.Model.Event.Raw;
using Velvivio.Model.Event.Status;
using Velvivio.Model.Event.Type;
using Velvivio.Model.ScheduledTask;
using Velvivio.Model.User;
using Velvivio.Service.Settings;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velvivio.Service.Event
{
    public class EventService : IEventService
    {
        private readonly IEventRequest _eventRequest;
        private readonly IEventCache _eventCache;
        private readonly IUserService _userService;
        private readonly ISettingsService _settingsService;

        public EventService(IEventRequest eventRequest, IEventCache eventCache, IUserService userService, ISettingsService settingsService)
        {
            _eventRequest = eventRequest;
            _eventCache = eventCache;
            _userService = userService;
            _settingsService = settingsService;
        }

        public async Task<IEither<string, IList<IScheduledTask>>> GetToDoEvents(IUser connectedUser, DateTime date)
        {
            string sConnectedUserId = connectedUser.Id.ToString();
            string sPlanned = EventStatusHelper.AsString(EventStatusEnum.Planned);
            // Administrators with the ShowAllScheduledTasksEnabled advanced setting see every
            // user's events; everyone else sees only rows whose UserId equals their own id string.
            bool showAll = connectedUser.IsAdministrator && Toolkit.AppSettings.AdvancedSettings.ShowAllScheduledTasksEnabled;
            DateTimeOffset startDate = date.Date;
            DateTimeOffset endDate = date.Date.EndOfDay();

            // The four date clauses keep any event that overlaps the day: one fully inside it, one
            // spanning all of it, one starting in it or one ending in it. For example, an event
            // from 22:00 the previous day to 01:00 on this day is kept by the last clause.
            Expression<Func<EventRaw, bool>> predicate = (e) => (e.Status == sPlanned) && ((showAll) || (e.UserId == sConnectedUserId)) && (((e.StartDate >= startDate) && (e.EndDate <= endDate))
                                                                                                                                     || ((e.StartDate <= startDate) && (e.EndDate >= endDate))
                                                                                                                                     || ((e.StartDate >= startDate) && (e.StartDate <= endDate))
                                                                                                                                     || ((e.EndDate >= startDate) && (e.EndDate <= endDate)));
            return await InternalGetEvents(predicate);
        }

        public async Task<IEither<string, IList<IScheduledTask>>> GetDoneEvents(IUser connectedUser, DateTime date)
        {
            string sConnectedUserId = connectedUser.Id.ToString();
            string sEnded = EventStatusHelper.AsString(EventStatusEnum.Ended);
            bool showAll = connectedUser.IsAdministrator && Toolkit.AppSettings.AdvancedSettings.ShowAllScheduledTasksEnabled;
            DateTimeOffset startDate = date.Date;
            DateTimeOffset endDate = date.Date.EndOfDay();

            // Done events match only on an end date inside the day, so an ended event that started
            // earlier appears on the day it ended.
            Expression<Func<EventRaw, bool>> predicate = (e) => (e.Status == sEnded) && ((showAll) || (e.UserId == sConnectedUserId)) && ((e.EndDate >= startDate) && (e.EndDate <= endDate));
            return await InternalGetEvents(predicate);
        }

        public async Task<bool> BecomesEnded(IEvent @event)
        {
            bool result = await UpdateStatus(@event, EventStatusEnum.Ended).ConfigureAwait(false);
            if (result) {
                // The new status is applied to the value returned by Clone, not to the argument,
                // before that value is written to the cache.
                await UpdateStatusInCache(@event.Clone(), EventStatusEnum.Ended).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<bool> BecomesCancelled(IEvent @event)
        {
            bool result;
            // An event with a RecurrenceId goes through the recurring-cancel request and is
            // removed from the cache, not stored with a Cancelled status.
            if (@event.RecurrenceId.HasValue) {
                Uri serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
                result = await _eventRequest.CancelRecurring(serverUri,
                                                             @event.Id);
                if (result) {
                    await _eventCache.Remove(@event.Id).ConfigureAwait(false);
                }

                return result;
            }

            // A non-recurring event is cancelled the same way BecomesEnded works: a status update
            // on the server, then a cached clone with the new status.
            result = await UpdateStatus(@event, EventStatusEnum.Cancelled).ConfigureAwait(false);
            if (result) {
                await UpdateStatusInCache(@event.Clone(), EventStatusEnum.Cancelled).ConfigureAwait(false);
            }

            return result;
        }

        public async Task UpdateCache(IEvent @event)
        {
            // Writes the event without contacting the server; this class uses the same Insert call
            // for both new and changed events.
            await _eventCache.Insert(@event.ToRaw()).ConfigureAwait(false);
        }

        public async Task<bool> New(IEvent @event)
        {
            Uri serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            // The cached copy comes from the original event's ToRaw, not from anything the server
            // returns.
            IEventToCreate eventToCreate = new EventToCreate(@event);
            bool result = await _eventRequest.New(serverUri,
                                                  eventToCreate).ConfigureAwait(false);
            if (result) {
                await _eventCache.Insert(@event.ToRaw()).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<bool> UpdateComment(IEvent @event, string? comment)
        {
            Uri serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            // The comment may be null and is passed unchanged to both the server payload and the
            // cached clone.
            IEventToUpdate eventToUpdate = new EventToUpdate(@event, comment);
            bool result = await _eventRequest.Update(serverUri,
                                                     eventToUpdate).ConfigureAwait(false);

            if (result) {
                await UpdateCommentInCache(@event.Clone(), comment).ConfigureAwait(false);
            }

            return result;
        }

        private async Task<bool> UpdateStatus(IEvent @event, EventStatusEnum newStatus)
        {
            Uri serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            IEventToUpdate eventToUpdate = new EventToUpdate(@event, newStatus);

            return await _eventRequest.Update(serverUri,
                                              eventToUpdate).ConfigureAwait(false);
        }

        private async Task UpdateStatusInCache(IEvent @event, EventStatusEnum status)
        {
            @event.UpdateStatus(status);
            await _eventCache.Insert(@event.ToRaw()).ConfigureAwait(false);
        }

        private async Task UpdateCommentInCache(IEvent @event, string? comment)
        {
            @event.UpdateComment(comment);
            await _eventCache.Insert(@event.ToRaw()).ConfigureAwait(false);
        }

        private async Task<IEither<string, IList<IScheduledTask>>> InternalGetEvents(Expression<Func<EventRaw, bool>> prePredicateExpr)
        {
            // BuildEvent is the row-to-model mapper given to Select, and it returns null for
            // events whose type is not displayed.
            IEnumerable<IScheduledTask> events = (await _eventCache.Select<EventRaw>(prePredicateExpr, x => BuildEvent(x)).ConfigureAwait(false)).Cast<IScheduledTask>();

            // Always returns Right; failures while reading or building rows surface as exceptions,
            // not as a Left.
            return Either.Right<string, IList<IScheduledTask>>(events.ToList());
        }

        private async Task<IEvent?> BuildEvent(EventRaw eventRaw)
        {
            // The event's type is stored as JSON in the raw row and is deserialized on every
            // build.
            EventTypeSelected type = new EventTypeSelected(JsonConvert.DeserializeObject<EventTypeSelectedRaw>(eventRaw.Type));
            if (!type.IsDisplayed) {
                return null;
            }

            Guid id = Guid.Parse(eventRaw.Id);
            Guid userId = Guid.Parse(eventRaw.UserId);
            // A missing or malformed RecurrenceId gives null, while Guid.Parse above throws
            // FormatException for a bad Id or UserId.
            Guid? recurrenceId = Guid.TryParse(eventRaw.RecurrenceId, out Guid parsedRecurrenceId) ? parsedRecurrenceId : new Guid?();
            EventStatusEnum status = EventStatusHelper.ToEnum(eventRaw.Status);

            // One user lookup is awaited per built row, so reading many events makes as many
            // user-service calls.
            IUser user = await _userService.Get(userId);

            // .DateTime drops the stored offset and keeps the clock time as stored.
            return new EventModel(id, user, recurrenceId, eventRaw.StartDate.DateTime, eventRaw.EndDate.DateTime, status, type, eventRaw.Comment);
        }
    }
}

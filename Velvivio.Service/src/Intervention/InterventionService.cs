/*
 * Builds intervention models from a local intervention cache and sends intervention state changes
 * to the server. Every list query turns raw intervention or appointment rows into models through a
 * BuildIntervention overload. Each build joins the owner, the customer, a custom contact and the
 * appointments, and also picks a current appointment. Server calls first fetch the server URI from
 * settings. Creations and note edits write the cache only after the server answers true, while
 * status transitions return the server's result without touching the cache. Results use Either,
 * where Left carries an error message and Right the value, and list results pair a flag from the
 * cache with the tasks.
 */
using Velvivio.DataSource;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Intervention;
using Velvivio.DataSource.Intervention;
using Velvivio.Model.Appointment;
using Velvivio.Model.Appointment.Raw;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.Customer;
using Velvivio.Model.Customer.Raw;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Json;
using Velvivio.Model.Intervention.Priority;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Model.Intervention.Status;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.ScheduledTask;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Service.Appointment;
using Velvivio.Service.Customer;
using Velvivio.Service.Settings;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Json;
using Velvivio.Toolkit.Json;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.AppSettings;
using Velvivio.Toolkit.Messaging;
using Velvivio.Toolkit.UserMessage;
using MoreLinq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using static Diacritics.Extensions.StringExtensions;
using static Velvivio.Model.Appointment.Status.AppointmentStatusHelper;
using static Velvivio.Model.Intervention.Priority.InterventionPriorityHelper;
using static Velvivio.Model.Intervention.Status.InterventionStatusHelper;
using static Velvivio.Resource.AppResources;
using static Velvivio.Toolkit.Extensions.DateTimeExtension;
using static Velvivio.Toolkit.Extensions.EnumerableExtension;
using static Velvivio.Toolkit.Extensions.HtmlExtension;
using static Velvivio.Toolkit.Extensions.ListExtension;
using static Velvivio.Toolkit.Extensions.StringExtension;
using static Velvivio.Toolkit.Either;
using static Newtonsoft.Json.JsonConvert;

namespace Velvivio.Service.Intervention
{
    public partial class InterventionService : IInterventionService
    {
        /// <summary>
        /// Local store of raw intervention rows, read through Get, Select and Count and written
        /// through Insert after successful server calls.
        /// </summary>
        private readonly IInterventionCache _interventionCache;
        /// <summary>
        /// Server client: every call made through it here receives the URI just fetched from
        /// _settingsService.
        /// </summary>
        private readonly IInterventionRequest _interventionRequest;
        /// <summary>
        /// Builds appointment models from raw rows, fetches appointments by id and writes the
        /// appointment cache alongside intervention inserts.
        /// </summary>
        private readonly IAppointmentService _appointmentService;
        /// <summary>
        /// Supplies the connected user for visibility checks and resolves owner ids into users.
        /// </summary>
        private readonly IUserService _userService;
        /// <summary>
        /// Resolves a client id into customer info; a Left result leads the builders to store a
        /// null customer.
        /// </summary>
        private readonly ICustomerService _customerService;
        /// <summary>
        /// Source of the server URI, awaited at the start of every server-bound method.
        /// </summary>
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Only stores the dependencies; nothing is validated, so a null dependency surfaces at its
        /// first use.
        /// </summary>
        public InterventionService(IInterventionCache interventionCache, IInterventionRequest interventionRequest, IAppointmentService appointmentService, IUserService userService, ICustomerService customerService, ISettingsService settingsService)
        {
            _interventionCache = interventionCache;
            _interventionRequest = interventionRequest;
            _appointmentService = appointmentService;
            _userService = userService;
            _customerService = customerService;
            _settingsService = settingsService;
        }

        /// <summary>
        /// Fails early with UnableGetConnectedUser because the builder needs the user to filter
        /// visible appointments. The cache lookup runs the builder at 455, which sets an empty
        /// current appointment and loads appointment lists only when includeAppointments is true. A
        /// null from the lookup becomes Left UnableGetIntervention.
        /// </summary>
        public async Task<IEither<string, IIntervention>> Get(Guid interventionId, bool includeAppointments)
        {
            var connectedUser = await _userService.GetConnectedUser().ConfigureAwait(false);
            if (connectedUser.IsLeft)
                return Left<string, IIntervention>(UnableGetConnectedUser);

            var intervention = await _interventionCache.Get(interventionId, x => BuildIntervention(connectedUser.R, x, includeAppointments)).ConfigureAwait(false);
            if (intervention == null)
                return Left<string, IIntervention>(UnableGetIntervention);

            return Right<string, IIntervention>(intervention);
        }

        public Task<IEither<string, IIntervention>> GetForCalendarInterventionAppointment(Guid interventionId)
        {
            // The calendar entry reads only the intervention's own fields, so the appointment
            // lookups are spared.
            return Get(interventionId, false);
        }

        /// <summary>
        /// Covers today in local time, from midnight to EndOfDay. The window reaches
        /// BuildIntervention, which keeps a Planned or OnGoing intervention only when
        /// GetCurrentAppointment finds a matching appointment in that window. ToSchedule rows
        /// always get an empty current appointment, so the window never drops them.
        /// </summary>
        public async Task<IEither<string, (bool, IList<IScheduledTask>)>> GetActiveInterventions()
        {
            var today = DateTime.Now;
            var startDate = (DateTimeOffset) today.Date;
            var endDate = (DateTimeOffset) today.Date.EndOfDay();

            // Statuses are compared as strings because raw rows store status text. They are
            // computed outside the expression, so the predicate captures plain values.
            var sPlanned = InterventionStatusHelper.AsString(InterventionStatusEnum.Planned);
            var sToSchedule = InterventionStatusHelper.AsString(InterventionStatusEnum.ToSchedule);
            var sOnGoing = InterventionStatusHelper.AsString(InterventionStatusEnum.OnGoing);

            Expression<Func<InterventionRaw, bool>> predicateExpr = i => 
                i.Status == sPlanned 
                || i.Status == sToSchedule
                || i.Status == sOnGoing;

            // On ne demande pas de filtrer un résultat paginable
            return await InternalGetInterventions(startDate.DateTime, endDate.DateTime, predicateExpr, Left<Tuple<int, int>>()).ConfigureAwait(false);
        }

        /// <summary>
        /// The to-schedule list ignores dates (MinValue to MaxValue). Without a search, pagination
        /// is pushed down to the cache. With a search, every to-schedule row is loaded and built,
        /// filtered in memory by InternalSearch, and then paginated here, because the cache cannot
        /// evaluate the text match.
        /// </summary>
        public async Task<IEither<string, (bool, IList<IScheduledTask>)>> GetToScheduleInterventions(IRight<Tuple<int, int>> range, string search)
        {
            var sToSchedule = InterventionStatusHelper.AsString(InterventionStatusEnum.ToSchedule);

            Expression<Func<InterventionRaw, bool>> predicateExpr = i => i.Status == sToSchedule;

            // Si on doit filtrer le résultat, on lance une requête sans fourchettage de données pour récupérer l'ensemble des interventions qui correspondront au filtre
            if (search.IsNullOrEmpty())
                return await InternalGetInterventions(DateTime.MinValue, DateTime.MaxValue, predicateExpr, range).ConfigureAwait(false);

            // Left<Tuple<int, int>>() means no range, so every matching row is loaded before the
            // text filter runs.
            var allResult = await InternalGetInterventions(DateTime.MinValue, DateTime.MaxValue, predicateExpr, Left<Tuple<int, int>>()).ConfigureAwait(false);
            if (allResult.IsLeft)
                return allResult;

            // Where is lazy: the Skip/Take and the Count below each enumerate it again and rerun
            // InternalSearch on every intervention.
            var filteredResult = allResult.R.Item2.Cast<IIntervention>().ToList().Where(i => InternalSearch(i, search));

            if (range.IsRight)
            {
                // The range is read as (skip, take).
                var filteredAndPaginatedList = filteredResult.Skip(range.R.Item1).Take(range.R.Item2).ToList();
                // The flag is true when the filtered total fits within skip + take. For example,
                // 25 matches with range (20, 10) return 5 items and true; range (0, 10) returns 10
                // items and false, because 25 > 10.
                return Right<string, (bool, IList<IScheduledTask>)>((filteredResult.Count() <= range.R.Item1 + range.R.Item2, filteredAndPaginatedList.Cast<IScheduledTask>().ToList()));
            }

            // With no range, every match is returned and the flag is always true.
            return Right<string, (bool, IList<IScheduledTask>)>((true, filteredResult.Cast<IScheduledTask>().ToList()));
        }

        /// <summary>
        /// Queries appointment rows rather than interventions: planned appointments whose planned
        /// start falls on the given day. Each row then becomes its intervention through the
        /// overload at 409.
        /// </summary>
        public async Task<IEither<string, (bool, IList<IScheduledTask>)>> GetToDoInterventions(IUser connectedUser, DateTime date, IRight<Tuple<int, int>> range)
        {
            var startDate = (DateTimeOffset) date.Date;
            var endDate = (DateTimeOffset) date.Date.EndOfDay();

            var sConnectedUserId = connectedUser.Id.ToString();
            var sPlanned = InterventionStatusHelper.AsString(InterventionStatusEnum.Planned);
            // showAll needs both the administrator flag and the advanced setting, so an
            // administrator with the setting off gets the same scope as a technician.
            var showAll = connectedUser.IsAdministrator && Toolkit.AppSettings.AdvancedSettings.ShowAllScheduledTasksEnabled;
            var showUnaffectedInterventions = connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.ShowUnaffectedInterventionsMobile);

            // Visibility: unassigned rows need the ShowUnaffectedInterventionsMobile action, the
            // user's own rows always pass, and rows assigned to someone else need showAll.
            Expression<Func<AppointmentRaw, bool>> predicateExpr = a =>
                a.Status == sPlanned
                // Rendez-vous planifiés à la date demandée
                && a.PlannedStartDate >= startDate 
                && a.PlannedStartDate <= endDate
                // Cas d'un technicien : uniquement les rendez-vous le concernant et si paramétré, ceux non assignés
                // Cas d'un admin : suivant si on affiche tous les rendez-vous, soit pour les rendez-vous lui étant assignés, soit tous
                && (   (a.RepairmanId == null && showUnaffectedInterventions) 
                    || a.RepairmanId == sConnectedUserId 
                    || (a.RepairmanId != null && a.RepairmanId != sConnectedUserId && showAll));

            return await InternalGetAppointments(connectedUser, predicateExpr, range).ConfigureAwait(false);
        }

        /// <summary>
        /// Work-in-progress list: started or on-break appointments regardless of date, with the
        /// same assignment rules as the to-do list.
        /// </summary>
        public async Task<IEither<string, (bool, IList<IScheduledTask>)>> GetWipInterventions(IUser connectedUser, IRight<Tuple<int, int>> range)
        {
            var sConnectedUserId = connectedUser.Id.ToString();
            var showAll = connectedUser.IsAdministrator && Toolkit.AppSettings.AdvancedSettings.ShowAllScheduledTasksEnabled;
            var showUnaffectedInterventions = connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.ShowUnaffectedInterventionsMobile);

            Expression<Func<AppointmentRaw, bool>> predicateExpr = a =>
                // Interventions en cours et en stand by
                (a.Status == "started" || a.Status == "onbreak")
                // Cas d'un technicien : uniquement les rendez-vous le concernant et si paramétré, ceux non assignés
                // Cas d'un admin : suivant si on affiche tous les rendez-vous, soit pour les rendez-vous lui étant assignés, soit tous
                && ((a.RepairmanId == null && showUnaffectedInterventions)
                    || a.RepairmanId == sConnectedUserId
                    || (a.RepairmanId != null && a.RepairmanId != sConnectedUserId && showAll));

            return await InternalGetAppointments(connectedUser, predicateExpr, range).ConfigureAwait(false);
        }

        /// <summary>
        /// Ended appointments for one day. When an executed end exists it decides the day, so an
        /// appointment that actually ended yesterday but was planned to end today is not listed
        /// today. The planned end is used only when no executed end was recorded.
        /// </summary>
        public async Task<IEither<string, (bool, IList<IScheduledTask>)>> GetDoneInterventions(IUser connectedUser, DateTime date, IRight<Tuple<int, int>> range)
        {
            var startDate = (DateTimeOffset)date.Date;
            var endDate = (DateTimeOffset)date.Date.EndOfDay();

            var sConnectedUserId = connectedUser.Id.ToString();
            var showAll = connectedUser.IsAdministrator && Toolkit.AppSettings.AdvancedSettings.ShowAllScheduledTasksEnabled;
            var showUnaffectedInterventions = connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.ShowUnaffectedInterventionsMobile);

            var sEnded = AppointmentStatusHelper.AsString(AppointmentStatusEnum.Ended);

            Expression<Func<AppointmentRaw, bool>> predicateExpr = a =>
                // Tous les rendez-vous terminés
                a.Status == sEnded
                // Soit terminés à la date demandée, soit sans date de fin réelle et dont la fin prévue tombe à la date demandée
                && ((a.ExecutedEndDate != null && a.ExecutedEndDate >= startDate && a.ExecutedEndDate <= endDate)
                    || (a.ExecutedEndDate == null && a.PlannedEndDate >= startDate && a.PlannedEndDate <= endDate))

                // Cas d'un technicien : uniquement les rendez-vous le concernant et si paramétré, ceux non assignés
                // Cas d'un admin : suivant si on affiche tous les rendez-vous, soit pour les rendez-vous lui étant assignés, soit tous
                && ((a.RepairmanId == null && showUnaffectedInterventions)
                    || a.RepairmanId == sConnectedUserId
                    || (a.RepairmanId != null && a.RepairmanId != sConnectedUserId && showAll));

            return await InternalGetAppointments(connectedUser, predicateExpr, range).ConfigureAwait(false);
        }

        /// <summary>
        /// Forwards the intervention and the new appointment to StartToSchedule. The conflict part
        /// of the result stays Left unless the server reports one, and this method writes nothing
        /// to the cache.
        /// </summary>
        public async Task<(RequestResultEnum, IRight<InterventionConflictJson>)> CreateAndStartAppointment(IIntervention intervention, IAppointment appointment)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            return await _interventionRequest.StartToSchedule(serverUri, intervention, appointment).ConfigureAwait(false);
        }

        /// <summary>
        /// Picks the request by state. A ToSchedule intervention with an empty current appointment
        /// uses the id-based request with the customer id. Any intervention with a non-empty
        /// current appointment sends the full intervention plus endDateTime. Anything else returns
        /// Failure without a conflict and sends no request.
        /// </summary>
        public async Task<(RequestResultEnum, IRight<InterventionConflictJson>)> BecomesWaitingForPayment(IIntervention intervention, DateTime endDateTime)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);

            // Cas intervention aucun rendez-vous planifié
            if (intervention.Status == InterventionStatusEnum.ToSchedule && intervention.CurrentAppointment.IsEmpty)
                return await _interventionRequest.WaitingForPayment(serverUri, intervention.Id, intervention.Customer.Id).ConfigureAwait(false);

            if (!intervention.CurrentAppointment.IsEmpty)
                return await _interventionRequest.WaitingForPayment(serverUri, intervention, endDateTime).ConfigureAwait(false);

            return (RequestResultEnum.Failure, Left<InterventionConflictJson>());
        }

        /// <summary>
        /// Pass-through to the Paid request; the cache is not updated here.
        /// </summary>
        public async Task<(RequestResultEnum, IRight<InterventionConflictJson>)> BecomesPaid(IIntervention intervention)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            return await _interventionRequest.Paid(serverUri, intervention).ConfigureAwait(false);
        }

        /// <summary>
        /// The two nullable flags are forwarded unchanged, so null reaches the request as is.
        /// </summary>
        public async Task<(RequestResultEnum, IRight<InterventionConflictJson>)> Cancel(IIntervention intervention, bool? extendDeadlineContract, bool? disableRelaunchContract)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            return await _interventionRequest.Cancel(serverUri, intervention, extendDeadlineContract, disableRelaunchContract).ConfigureAwait(false);
        }

        /// <summary>
        /// Pass-through to CancelAllAppointments; the cached intervention and appointments stay as
        /// they were.
        /// </summary>
        public async Task<(RequestResultEnum, IRight<InterventionConflictJson>)> CancelAllAppointments(IIntervention intervention)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            return await _interventionRequest.CancelAllAppointments(serverUri, intervention).ConfigureAwait(false);
        }

        /// <summary>
        /// Reverts to planned through BackToPlan, passing the appointment and end time; no cache
        /// write.
        /// </summary>
        public async Task<(RequestResultEnum, IRight<InterventionConflictJson>)> BackToPlanned(IIntervention intervention, IAppointment appointment, DateTime endDateTime)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            return await _interventionRequest.BackToPlan(serverUri, intervention, appointment, endDateTime).ConfigureAwait(false);
        }

        /// <summary>
        /// The creation time is taken from the local clock. The cached row is inserted only when
        /// the server returns true, so a failed request leaves the cache unchanged. displayId is
        /// not sent to the server; it only feeds the cached raw row. Status defaults to ToSchedule
        /// and priority to Normal.
        /// </summary>
        public async Task<bool> New(
            Guid id,
            Guid clientId,
            Guid ownerId,
            string displayId,
            string customerRequests,
            string internalNotes,
            IInterventionTypeSelected type,
            bool isSmsNotificationEnabled,
            bool isSynchronizationEnabled,
            InterventionStatusEnum status = InterventionStatusEnum.ToSchedule,
            InterventionPriorityEnum priority = InterventionPriorityEnum.Normal)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);

            var interventionToCreate = new InterventionToCreate(
                id, DateTime.Now, ownerId, clientId, customerRequests, internalNotes, type, status, priority, isSmsNotificationEnabled, isSynchronizationEnabled);

            var result = await _interventionRequest.New(serverUri, interventionToCreate).ConfigureAwait(false);
            if (result)
                await _interventionCache.Insert(interventionToCreate.ToRaw(displayId)).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Mutates the given intervention in place only after a successful request: the appointment
        /// is attached and the status becomes Planned before ToRaw, so the cached row reflects the
        /// new state. The intervention and appointment cache writes run in parallel. On failure,
        /// neither the objects nor the caches change.
        /// </summary>
        public async Task<bool> NewPlan(IIntervention intervention, IAppointment appointment, bool isSmsNotificationEnabled, bool isSynchronizationEnabled)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);

            var result = await _interventionRequest.NewPlan(serverUri, intervention, appointment, isSmsNotificationEnabled, isSynchronizationEnabled).ConfigureAwait(false);
            if (result)
            {
                intervention.NewAppointment(appointment);
                intervention.UpdateStatus(InterventionStatusEnum.Planned);
                await Task.WhenAll(_interventionCache.Insert(intervention.ToRaw()), _appointmentService.UpdateCache(appointment)).ConfigureAwait(false);
            }

            return result;
        }

        /// <summary>
        /// Same flow as NewPlan with status OnGoing. The appointment is started with its own
        /// StartDateTime before it is attached and before the cache writes, so the cached
        /// appointment carries the started state.
        /// </summary>
        public async Task<bool> NewStart(IIntervention intervention, IAppointment appointment, bool isSmsNotificationEnabled, bool isSynchronizationEnabled)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);

            var result = await _interventionRequest.NewStart(serverUri, intervention, appointment, isSmsNotificationEnabled, isSynchronizationEnabled).ConfigureAwait(false);
            if (result) 
            {
                appointment.Start(appointment.StartDateTime);
                intervention.NewAppointment(appointment);
                intervention.UpdateStatus(InterventionStatusEnum.OnGoing);
                await Task.WhenAll(_interventionCache.Insert(intervention.ToRaw()), _appointmentService.UpdateCache(appointment)).ConfigureAwait(false);
            }
            return result;
        }

        public async Task<bool> UpdateInternalNotes(IIntervention intervention, string internalNotes)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);

            // Customer requests are passed as null and only the notes carry a value. How the
            // server treats null is decided by the request layer.
            var interventionToUpdate = new InterventionToUpdate(intervention, null, internalNotes);
            var result = await _interventionRequest.Update(serverUri, interventionToUpdate).ConfigureAwait(false);
            // The cache update works on intervention.Clone() and applies the notes to that result,
            // not to the argument the caller passed.
            if (result)
                await UpdateInternalNotesInCache(intervention.Clone(), internalNotes).ConfigureAwait(false);

            return result;
        }

        public async Task<bool> UpdateCustomerRequests(IIntervention intervention, string customerRequests)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);

            // Mirror of UpdateInternalNotes: notes are null and the customer requests carry the
            // new text.
            var interventionToUpdate = new InterventionToUpdate(intervention, customerRequests, null);
            var result = await _interventionRequest.Update(serverUri, interventionToUpdate).ConfigureAwait(false);
            if (result)
                await UpdateCustomerRequestsInCache(intervention.Clone(), customerRequests).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Writes a raw row straight into the cache without any server call.
        /// </summary>
        public async Task UpdateCache(InterventionRaw intervention)
        {
            await _interventionCache.Insert(intervention).ConfigureAwait(false);
        }

        /// <summary>
        /// Derived from the local cache count only. With 41 cached rows it returns 42, with 0 it
        /// returns 1, and a negative count also gives 1.
        /// </summary>
        public async Task<int> GetNextDisplayId()
        {
            var count = await _interventionCache.Count().ConfigureAwait(false);
            if (count >= 0)
                return count + 1;

            return 1;
        }

        /// <summary>
        /// Applies the notes to the given instance before ToRaw, so the inserted row carries them.
        /// </summary>
        private async Task UpdateInternalNotesInCache(IIntervention intervention, string internalNotes)
        {
            intervention.UpdateInternalNotes(internalNotes);
            await _interventionCache.Insert(intervention.ToRaw()).ConfigureAwait(false);
        }

        /// <summary>
        /// Same pattern for customer requests: mutate, serialize, then insert.
        /// </summary>
        private async Task UpdateCustomerRequestsInCache(IIntervention intervention, string customerRequests)
        {
            intervention.UpdateCustomerRequests(customerRequests);
            await _interventionCache.Insert(intervention.ToRaw()).ConfigureAwait(false);
        }

        /// <summary>
        /// Shared by the active and to-schedule lists. The cache filters raw intervention rows with
        /// the predicate, orders them by OrderedIntervention, builds each through the date-window
        /// overload at 416 and applies the optional range. The cache's flag is passed through
        /// unchanged.
        /// </summary>
        private async Task<IEither<string, (bool, IList<IScheduledTask>)>> InternalGetInterventions(
            DateTime startDate,
            DateTime endDate,
            Expression<Func<InterventionRaw, bool>> predicateExpr,
            IRight<Tuple<int, int>> range)
        {
            // A missing connected user ends the query with UnableGetConnectedUser before the cache
            // is read.
            var connectedUser = await _userService.GetConnectedUser();
            if (connectedUser.IsLeft)
                return Left<string, (bool, IList<IScheduledTask>)>(UnableGetConnectedUser);

            var (hasMore, interventions) = await _interventionCache
                .Select(predicateExpr, OrderedIntervention, x => BuildIntervention(connectedUser.R, startDate, endDate, x), range)
                .ConfigureAwait(false);

            var typed = interventions.Cast<IScheduledTask>().ToList();
            return Right<string, (bool, IList<IScheduledTask>)>((hasMore, typed));
        }

        /// <summary>
        /// Shared by the to-do, WIP and done lists. The predicate filters appointment rows, and
        /// each row is turned into its whole intervention by the overload at 409. Ordering uses
        /// OrderedAppointment, which is keyed by the current appointment's status.
        /// </summary>
        private async Task<IEither<string, (bool, IList<IScheduledTask>)>> InternalGetAppointments(
            IUser connectedUser, 
            Expression<Func<AppointmentRaw, bool>> predicateExpr,
            IRight<Tuple<int, int>> range)
        {
            var (hasMore, interventions) = await _interventionCache
                .Select(predicateExpr, OrderedAppointment, x => BuildIntervention(connectedUser, x), range)
                .ConfigureAwait(false);

            var typed = interventions.Cast<IScheduledTask>().ToList();
            return Right<string, (bool, IList<IScheduledTask>)>((hasMore, typed));
        }

        /// <summary>
        /// Rebuilds a model from a server conflict payload rather than from the cache. Guid.Parse
        /// throws on a missing or malformed Id or ClientId. Optional ids that fail TryParse become
        /// null, and an absent Status or Priority makes this throw. Every appointment is kept, with
        /// the user-visible subset beside it. The current appointment is a clone of the one whose
        /// id matches currentAppointmentId, or null when no id is given or none matches.
        /// </summary>
        public async Task<IIntervention?> GetFromConflict(IUser connectedUser, Guid? currentAppointmentId, InterventionConflictJson intervention)
        {
            var interventionId = Guid.Parse(intervention.Id);
            var customerId = Guid.Parse(intervention.ClientId);
            var ownerId = Guid.TryParse(intervention.OwnerId, out var otOwnerId) ? (Guid?) otOwnerId : null;
            var serviceDeliveryId = Guid.TryParse(intervention.ServiceDeliveryId, out var otSd) ? (Guid?) otSd : null;
            var maintenanceContractId = Guid.TryParse(intervention.MaintenanceContractId, out var otCm) ? (Guid?) otCm : null;
            var type = new InterventionTypeSelected(intervention.Type);
            var status = InterventionStatusHelper.ToEnum(intervention.Status!.Value);
            var priority = InterventionPriorityHelper.ToEnum(intervention.Priority!.Value);
            var owner = await GetOwner(ownerId);
            var customerInfo = await _customerService.Get(customerId).ConfigureAwait(false);
            // A Left from the customer service leaves the customer null, but the custom contact
            // below can still be built from its raw JSON alone.
            var customer = customerInfo.IsLeft ? null : customerInfo.R.ToCustomerIntervention();
            var customContact = GetCustomContact(intervention.CustomContact, customerInfo);
            var appointments = intervention.Appointments.Select(a => AppointmentModel.FromConflict(a, interventionId)).ToList();
            var visibleAppointments = appointments.Where(x => x.CanUserSee(connectedUser)).ToList();
            var currentAppointment = appointments.FirstOrDefault(a => currentAppointmentId != null && a.Id == currentAppointmentId.Value)?.Clone();

            return new InterventionModel(interventionId, intervention.CreationDate.DateTime, intervention.DisplayId, serviceDeliveryId, maintenanceContractId, owner, customer,
                type, status, priority, currentAppointment, appointments, visibleAppointments, intervention.CustomerRequests.TryTrim(), intervention.InternalNotes.TryTrim(), customContact,
                intervention.ReopenDate?.DateTime);
        }

        /// <summary>
        /// Builds the appointment from the row, then loads the intervention it belongs to from the
        /// cache and makes that appointment current through the overload at 437. A null from the
        /// cache lookup yields null.
        /// </summary>
        private async Task<IIntervention?> BuildIntervention(IUser connectedUser, AppointmentRaw appointment)
        {
            var currentAppointment = _appointmentService.BuildAppointment(appointment);

            return await _interventionCache.Get(currentAppointment.InterventionId, x => BuildIntervention(connectedUser, currentAppointment, x)).ConfigureAwait(false);
        }

        /// <summary>
        /// Used for interventions listed by date window. The owner, customer, contact and
        /// appointments are all resolved before the current appointment is chosen. When no current
        /// appointment qualifies for the status and window, the whole intervention is returned as
        /// null. The two returns differ only in the customer argument.
        /// </summary>
        private async Task<IIntervention?> BuildIntervention(IUser connectedUser, DateTime startDate, DateTime endDate, InterventionRaw intervention)
        {
            var interventionParsed = new InterventionParsed(intervention);
            var owner = await GetOwner(interventionParsed.OwnerId);
            var customerInfo = await _customerService.Get(interventionParsed.ClientId).ConfigureAwait(false);
            var customContact = GetCustomContact(intervention.CustomContact, customerInfo);
            var (appointments, visibleAppointments) = await GetAppointments(connectedUser, intervention.AppointmentIds);
            // The choice uses only visible appointments, so an intervention whose matching
            // appointment the user cannot see yields null.
            var currentAppointment = GetCurrentAppointment(interventionParsed.Status, startDate, endDate, visibleAppointments);
            if (currentAppointment == null)
                return null;

            if (customerInfo.IsLeft)
                return new InterventionModel(interventionParsed.Id, interventionParsed.CreationDate, interventionParsed.DisplayId, interventionParsed.ServiceDeliveryId, interventionParsed.MaintenanceContractId,
                    owner, null, interventionParsed.Type, interventionParsed.Status, interventionParsed.Priority, currentAppointment.Clone(), appointments, visibleAppointments,
                    intervention.CustomerRequests.TryTrim(), intervention.InternalNotes.TryTrim(), customContact, interventionParsed.ReopenDate);

            return new InterventionModel(interventionParsed.Id, interventionParsed.CreationDate, interventionParsed.DisplayId, interventionParsed.ServiceDeliveryId, interventionParsed.MaintenanceContractId,
                owner, customerInfo.R.ToCustomerIntervention(), interventionParsed.Type, interventionParsed.Status, interventionParsed.Priority, currentAppointment.Clone(), appointments, visibleAppointments,
                intervention.CustomerRequests.TryTrim(), intervention.InternalNotes.TryTrim(), customContact, interventionParsed.ReopenDate);
        }

        /// <summary>
        /// The current appointment is supplied by the caller, so there is no window check, and both
        /// branches return a model. The appointment is cloned before it is stored.
        /// </summary>
        private async Task<IIntervention?> BuildIntervention(IUser connectedUser, IAppointment currentAppointment, InterventionRaw intervention)
        {
            var interventionParsed = new InterventionParsed(intervention);
            var owner = await GetOwner(interventionParsed.OwnerId);
            var customerInfo = await _customerService.Get(interventionParsed.ClientId).ConfigureAwait(false);
            var customContact = GetCustomContact(intervention.CustomContact, customerInfo);
            var (appointments, visibleAppointments) = await GetAppointments(connectedUser, intervention.AppointmentIds);

            if (customerInfo.IsLeft)
                return new InterventionModel(interventionParsed.Id, interventionParsed.CreationDate, interventionParsed.DisplayId, interventionParsed.ServiceDeliveryId, interventionParsed.MaintenanceContractId,
                    owner, null, interventionParsed.Type, interventionParsed.Status, interventionParsed.Priority, currentAppointment.Clone(), appointments, visibleAppointments,
                    intervention.CustomerRequests.TryTrim(), intervention.InternalNotes.TryTrim(), customContact, interventionParsed.ReopenDate);

            return new InterventionModel(interventionParsed.Id, interventionParsed.CreationDate, interventionParsed.DisplayId, interventionParsed.ServiceDeliveryId, interventionParsed.MaintenanceContractId, 
                owner, customerInfo.R.ToCustomerIntervention(), interventionParsed.Type, interventionParsed.Status, interventionParsed.Priority, currentAppointment.Clone(), appointments, visibleAppointments, 
                intervention.CustomerRequests.TryTrim(), intervention.InternalNotes.TryTrim(), customContact, interventionParsed.ReopenDate);
        }

        /// <summary>
        /// Used by Get. The current appointment is always an empty model. Appointment lists are
        /// loaded only when includeAppointments is true; otherwise both lists are new and empty.
        /// </summary>
        private async Task<IIntervention?> BuildIntervention(IUser connectedUser, InterventionRaw intervention, bool includeAppointments)
        {
            var interventionParsed = new InterventionParsed(intervention);
            var owner = await GetOwner(interventionParsed.OwnerId);
            var customerInfo = await _customerService.Get(interventionParsed.ClientId).ConfigureAwait(false);
            var customContact = GetCustomContact(intervention.CustomContact, customerInfo);
            (IList<IAppointment>, IList<IAppointment>) appointments = (new List<IAppointment>(), new List<IAppointment>());
            if (includeAppointments)
                appointments = await GetAppointments(connectedUser, intervention.AppointmentIds);

            if (customerInfo.IsLeft)
                return new InterventionModel(interventionParsed.Id, interventionParsed.CreationDate, interventionParsed.DisplayId, interventionParsed.ServiceDeliveryId, interventionParsed.MaintenanceContractId,
                    owner, null, interventionParsed.Type, interventionParsed.Status, interventionParsed.Priority, AppointmentModel.Empty().Clone(), appointments.Item1, appointments.Item2,
                    intervention.CustomerRequests.TryTrim(), intervention.InternalNotes.TryTrim(), customContact, interventionParsed.ReopenDate);

            return new InterventionModel(interventionParsed.Id, interventionParsed.CreationDate, interventionParsed.DisplayId, interventionParsed.ServiceDeliveryId, interventionParsed.MaintenanceContractId, 
                owner, customerInfo.R.ToCustomerIntervention(), interventionParsed.Type, interventionParsed.Status, interventionParsed.Priority, AppointmentModel.Empty().Clone(), appointments.Item1, appointments.Item2, 
                intervention.CustomerRequests.TryTrim(), intervention.InternalNotes.TryTrim(), customContact, interventionParsed.ReopenDate);
        }

        /// <summary>
        /// A null owner id returns null without calling the user service.
        /// </summary>
        private async Task<IUser?> GetOwner(Guid? ownerId)
        {
            if (ownerId.HasValue)
                return await _userService.Get(ownerId.Value);
            return null;
        }

        /// <summary>
        /// AppointmentIds holds a JSON array of id strings. A null or empty field and blank entries
        /// are skipped, so ["id1", "", "id2"] gives two ids. With no ids, the service is not called
        /// and both lists are empty. The second list holds clones of the appointments the user can
        /// see, and the first holds the service's instances.
        /// </summary>
        private async Task<(IList<IAppointment>, IList<IAppointment>)> GetAppointments(IUser connectedUser, string appointmentIds)
        {
            var appointments = new List<string>();
            if (!string.IsNullOrEmpty(appointmentIds))
                appointments = DeserializeObject<List<string>>(appointmentIds).Where(id => !id.IsNullOrEmpty()).ToList();
            IList<IAppointment> appts = new List<IAppointment>();
            IList<IAppointment> apptsFiltered = new List<IAppointment>();
            if (appointments.Any())
            {
                appts = await _appointmentService.Get(appointments).ConfigureAwait(false);
                apptsFiltered = appts.Where(x => x.CanUserSee(connectedUser)).ToList(a => a.Clone());
            }

            return (appts, apptsFiltered);
        }

        /// <summary>
        /// The custom contact is stored as JSON on the raw row; an empty or null field means no
        /// custom contact.
        /// </summary>
        private IContact? GetCustomContact(string customContact, IEither<string, ICustomerInfo> customerInfo)
        {
            if (!string.IsNullOrEmpty(customContact))
                return BuildContact(customerInfo, DeserializeObject<ContactRaw>(customContact));
            return null;
        }

        /// <summary>
        /// Picks the appointment that represents the intervention for a date window. Candidates are
        /// first narrowed to the appointment status that matches the intervention status and sorted
        /// ascending by date. The window test is then applied through OnlyFirstOrDefault or
        /// OnlyLastOrDefault. The date falls back from executed to planned where the code uses ??.
        /// </summary>
        private IAppointment? GetCurrentAppointment(InterventionStatusEnum status, DateTime startDate, DateTime endDate, IList<IAppointment> appointments)
        {
            // Valeur vide
            if (status == InterventionStatusEnum.ToSchedule) 
                return AppointmentModel.Empty();

            // Rendez-vous planifié aujourd'hui le plus ancien non démarré
            if (status == InterventionStatusEnum.Planned)
                return appointments.Where(x => x.Status == AppointmentStatusEnum.Planned).OrderBy(x => x.PlannedStartDateTime).ToList().OnlyFirstOrDefault(x => x.PlannedStartDateTime.IsIncluded(startDate, endDate));

            // Dernier rendez-vous démarré ou mis en stand by
            if (status == InterventionStatusEnum.OnGoing)
                return appointments.Where(x => x.Status == AppointmentStatusEnum.Started || x.Status == AppointmentStatusEnum.OnBreak).OrderBy(x => x.ExecutedStartDateTime ?? x.PlannedStartDateTime)
                    .ToList().OnlyFirstOrDefault(x => (x.ExecutedStartDateTime ?? x.PlannedStartDateTime).IsIncluded(startDate, endDate));

            // Dernier rendez-vous terminé
            if (status == InterventionStatusEnum.Processed || status == InterventionStatusEnum.WaitingForPayment || status == InterventionStatusEnum.Paid)
                return appointments.Where(x => x.Status == AppointmentStatusEnum.Ended).OrderBy(x => x.ExecutedEndDateTime ?? x.PlannedEndDateTime).ToList().OnlyLastOrDefault(x => (x.ExecutedEndDateTime ?? x.PlannedEndDateTime).IsIncluded(startDate, endDate));

            // Dernier rendez-vous annulé
            if (status == InterventionStatusEnum.Cancelled)
                return appointments.Where(x => x.Status == AppointmentStatusEnum.Cancelled).OrderBy(x => x.PlannedStartDateTime).ToList().OnlyLastOrDefault(x => x.PlannedStartDateTime.IsIncluded(startDate, endDate));

            // Any status not handled above yields null, which makes the builder at 416 return
            // null.
            return null;
        }

        /// <summary>
        /// Sort key for intervention lists. A null current appointment uses the creation date. A
        /// ToSchedule intervention with any ended appointment, or an OnGoing one with any started
        /// appointment, gets MinValue, the smallest key. Otherwise the key follows the status:
        /// executed start for OnGoing, executed end for the finished states (MinValue when absent),
        /// planned start for Planned or Cancelled, and the creation date for anything else.
        /// </summary>
        public static DateTime OrderedIntervention(IIntervention intervention)
        {
            if (intervention.CurrentAppointment == null)
                return intervention.CreationDate;

            switch (intervention.Status)
            {
                case InterventionStatusEnum.ToSchedule:
                    if (intervention.AllAppointments.Any(appt => appt.Status == AppointmentStatusEnum.Ended))
                        return DateTime.MinValue;
                    return intervention.CreationDate;
                case InterventionStatusEnum.OnGoing:
                    if (intervention.AllAppointments.Any(appt => appt.Status == AppointmentStatusEnum.Started))
                        return DateTime.MinValue;
                    return intervention.CurrentAppointment.ExecutedStartDateTime ?? DateTime.MinValue;

                // En attente de paiement, en attente de clôture ou terminée
                case InterventionStatusEnum.WaitingForPayment:
                case InterventionStatusEnum.Paid:
                case InterventionStatusEnum.Processed:
                    return intervention.CurrentAppointment.ExecutedEndDateTime ?? DateTime.MinValue;

                case InterventionStatusEnum.Planned:
                case InterventionStatusEnum.Cancelled:
                    return intervention.CurrentAppointment.PlannedStartDateTime;

                default:
                    return intervention.CreationDate;
            }
        }

        /// <summary>
        /// Sort key for appointment-based lists, read from the current appointment's status.
        /// Started gets MinValue. OnBreak uses the executed start, falling back to the planned
        /// start. Ended uses the executed end, falling back to the planned end. Every other status
        /// uses the planned start.
        /// </summary>
        public static DateTime OrderedAppointment(IIntervention intervention)
        {
            if (intervention.CurrentAppointment == null)
                return DateTime.MinValue;

            switch (intervention.CurrentAppointment.Status)
            {
                case AppointmentStatusEnum.Planned:
                case AppointmentStatusEnum.Cancelled:
                    return intervention.CurrentAppointment.PlannedStartDateTime;
                case AppointmentStatusEnum.Started:
                    return DateTime.MinValue;
                case AppointmentStatusEnum.OnBreak:
                    return intervention.CurrentAppointment.ExecutedStartDateTime ?? intervention.CurrentAppointment.PlannedStartDateTime;
                case AppointmentStatusEnum.Ended:
                    return intervention.CurrentAppointment.ExecutedEndDateTime ?? intervention.CurrentAppointment.PlannedEndDateTime;
                default:
                    return intervention.CurrentAppointment.PlannedStartDateTime;
            }
        }

        /// <summary>
        /// A null contact, as when the JSON literal null is deserialized, yields null. When
        /// customer info is available, the contact is combined with it; otherwise it is built from
        /// the raw contact alone.
        /// </summary>
        private static IContact? BuildContact(IEither<string, ICustomerInfo> customerInfo, ContactRaw? contact)
        {
            if (contact == null)
                return null;
            if (customerInfo.IsRight)
                return new Contact(customerInfo.R, contact);
            return new Contact(contact);
        }

        /// <summary>
        /// Normalizes the search once by trimming, lowercasing invariantly and removing diacritics,
        /// so "  Élodie " becomes "elodie". The checks run in a fixed order and the first hit wins.
        /// The display id needs equality, customer requests a substring, and the contact fields are
        /// tried only when a contact exists.
        /// </summary>
        private static bool InternalSearch(IIntervention intervention, string search)
        {
            search = search.TryTrim().ToLowerInvariant().RemoveDiacritics();
            // Le DisplayId est suffisament unique pour ne pas à avoir à évaluer tous les autres champs
            if (intervention.DisplayId.TryEquals(search, StringComparison.InvariantCultureIgnoreCase))
                return true;

            if (IsMatchByCustomerRequests(intervention, search))
                return true;

            if (intervention.Contact != null)
            {
                if (IsMatchByPostalCode(intervention.Contact, search))
                    return true;

                if (IsMatchByCity(intervention.Contact, search))
                    return true;

                if (IsMatchByPhone(intervention.Contact, search))
                    return true;

                if (IsMatchByName(intervention.Contact, search))
                    return true;

                if (IsMatchByStreet(intervention.Contact, search))
                    return true;
            }

            return false;
        }

        private static bool IsMatchByCustomerRequests(IIntervention intervention, string search)
        {
            // Both sides get the same lowercase and diacritics-free treatment as the search, so
            // accented request text still matches an unaccented query.
            return intervention.CustomerRequests.ScriptTags().ToLower().RemoveDiacritics().TryContains(search.CleanupSpaces(), StringComparison.InvariantCultureIgnoreCase);
        }

        private static bool IsMatchByPostalCode(IContact contact, string search)
        {
            // Needs whole-value equality, so a partial postal code does not match; a missing
            // address is compared as an empty string.
            return (contact.Address?.PostalCode.TryTrim() ?? string.Empty).TryEquals(search.TryTrim(), StringComparison.InvariantCultureIgnoreCase);
        }

        private static bool IsMatchByCity(IContact contact, string search)
        {
            // Substring match, with CleanupSpaces applied to both the city and the search.
            return (contact.Address?.City.TryTrim().ToLowerInvariant().RemoveDiacritics() ?? string.Empty).CleanupSpaces().TryContains(search.CleanupSpaces(), StringComparison.InvariantCultureIgnoreCase);
        }

        private static bool IsMatchByStreet(IContact contact, string search)
        {
            // Substring match on the street. CleanupSpaces is applied to the search only.
            return (contact.Address?.Street.TryTrim().ToLowerInvariant().RemoveDiacritics() ?? string.Empty).TryContains(search.CleanupSpaces(), StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Matches only at either end of a number, never in the middle. After cleaning,
        /// "0612345678" matches "0612" or "5678" but not "1234". Home and mobile numbers are both
        /// tried, and a missing number counts as empty.
        /// </summary>
        private static bool IsMatchByPhone(IContact contact, string search)
        {
            // Si on cherche  +  -  .  , on les retire des n° de téléphones pour rechercher quand même
            var cleanSearch = search.CleanPhoneNumber();
            var cleanHomePhone = (contact.HomePhoneNumber?.PhoneNumber.TryTrim() ?? string.Empty).CleanPhoneNumber();
            var cleanMobilePhone = (contact.MobilePhoneNumber?.PhoneNumber.TryTrim() ?? string.Empty).CleanPhoneNumber();
            return cleanHomePhone.StartsWith(cleanSearch, StringComparison.InvariantCultureIgnoreCase) || cleanHomePhone.EndsWith(cleanSearch, StringComparison.InvariantCultureIgnoreCase)
                || cleanMobilePhone.StartsWith(cleanSearch, StringComparison.InvariantCultureIgnoreCase) || cleanMobilePhone.EndsWith(cleanSearch, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// The search arrives already normalized by InternalSearch, so only the name side is
        /// trimmed, lowercased and stripped of diacritics here.
        /// </summary>
        private static bool IsMatchByName(IContact contact, string search)
        {
            // Recherche sur tout ou partie du nom
            return contact.ReadableName.TryTrim().ToLowerInvariant().RemoveDiacritics().TryContains(search, StringComparison.InvariantCultureIgnoreCase);
        }

        private readonly partial struct InterventionParsed
        {
            /// <summary>
            /// Typed view of a raw intervention row; the builders read ids, dates, type, status and
            /// priority from these properties instead of the raw strings.
            /// </summary>
            public Guid Id { get; }
            public string DisplayId { get; }
            /// <summary>
            /// Nullable, and GetOwner skips the user lookup when it has no value.
            /// </summary>
            public Guid? OwnerId { get; }
            public Guid? ServiceDeliveryId { get; }
            public Guid? MaintenanceContractId { get; }
            public InterventionTypeSelected Type { get; }
            /// <summary>
            /// Drives GetCurrentAppointment's choice of appointment and the branch of
            /// OrderedIntervention.
            /// </summary>
            public InterventionStatusEnum Status { get; }
            public InterventionPriorityEnum Priority { get; }
            /// <summary>
            /// Not nullable: every build passes it to the customer service.
            /// </summary>
            public Guid ClientId { get; }
            public DateTime CreationDate { get; }
            /// <summary>
            /// Optional; passed unchanged as the model's last constructor argument.
            /// </summary>
            public DateTime? ReopenDate { get; }
        }
    }
}

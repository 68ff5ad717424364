/*
 * Gathers the connected user's ended appointments for one calendar day, either as a total of
 * worked time or as a page of activity models. Each public method first resolves the connected
 * user, then gives the activity cache a filter for ended appointments whose effective end falls
 * within that day, plus a per-appointment builder. The effective end is the executed end date when
 * set, otherwise the planned end date. Both builders apply the same visibility rule:
 * administrators see every appointment when the advanced setting allows it, and anyone else sees
 * only appointments whose repairman id matches their own id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Activity;
using Velvivio.Model.Activity;
using Velvivio.Model.Appointment.Raw;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.Intervention;
using Velvivio.Model.User;
using Velvivio.Resource;
using Velvivio.Service.Intervention;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.Service.Activity
{
    public class ActivityService : IActivityService
    {
        private readonly IUserService _userService;
        private readonly IInterventionService _interventionService;
        private readonly IActivityCache _activityCache;

        public ActivityService(
            IUserService userService,
            IInterventionService interventionService,
            IActivityCache activityCache)
        {
            _userService = userService;
            _interventionService = interventionService;
            _activityCache = activityCache;
        }

        /// <summary>
        /// Fails with the localized message when no user is connected. Otherwise it adds up one
        /// value per matching appointment, with hidden appointments counting as zero.
        /// </summary>
        public async Task<IEither<string, float>> TotalElapsedTime(DateTime date)
        {
            var connectedUser = await _userService.GetConnectedUser();
            if (connectedUser.IsLeft)
                return Either.Left<string, float>(AppResources.UnableGetConnectedUser);

            // The day runs from midnight through the result of EndOfDay, and both bounds are
            // inclusive in the filter below.
            var startDate = (DateTimeOffset)date.Date;
            var endDate = (DateTimeOffset)date.Date.EndOfDay();
            var sEnded = AppointmentStatusHelper.AsString(AppointmentStatusEnum.Ended);
            
            var s = await _activityCache.Select(a =>
                    a.Status == sEnded &&
                    (
                        (
                            a.ExecutedEndDate != null &&
                            a.ExecutedEndDate >= startDate && a.ExecutedEndDate <= endDate
                        ) ||
                        (
                            a.ExecutedEndDate == null && 
                            a.PlannedEndDate >= startDate && a.PlannedEndDate <= endDate
                        )
                    ),
                    a => BuildElapsedTime(connectedUser.R, a))
                .ConfigureAwait(false);
            
            // Summing an empty sequence yields 0, so a day with no ended appointments still
            // returns a Right of 0.
            return Either.Right<string, float>(s.Sum());
        }

        /// <summary>
        /// Uses the same day filter as TotalElapsedTime, but sorts, pages and builds full
        /// activities through the cache. The range and the returned flag are passed between the
        /// caller and the cache without change.
        /// </summary>
        public async Task<IEither<string, (bool isEnd, IList<IActivity> activities)>> Get(DateTime date, IRight<Tuple<int, int>> range)
        {
            var connectedUser = await _userService.GetConnectedUser();
            if (connectedUser.IsLeft)
                return Either.Left<string, (bool add, IList<IActivity> activities)>(AppResources.UnableGetConnectedUser);

            var startDate = (DateTimeOffset)date.Date;
            var endDate = (DateTimeOffset)date.Date.EndOfDay();
            var sEnded = AppointmentStatusHelper.AsString(AppointmentStatusEnum.Ended);

            // This local function captures the user that was already resolved, so the builder does
            // not fetch it again for each appointment.
            Task<IActivity> Builder(AppointmentRaw a) => BuildAppointment(connectedUser.R, a);
            // The ordering key falls back from the executed end to the planned end, the same way
            // the filter does.
            var (add, activities) = await _activityCache.Select(a => 
                    a.Status == sEnded &&
                    (
                        (
                            a.ExecutedEndDate != null && 
                            a.ExecutedEndDate >= startDate && a.ExecutedEndDate <= endDate
                        ) ||
                        (
                            a.ExecutedEndDate == null && 
                            a.PlannedEndDate >= startDate && a.PlannedEndDate <= endDate
                        )
                    ),
                    p => p.ExecutedEndDateTime ?? p.PlannedEndDateTime,
                    Builder, 
                    range)
                .ConfigureAwait(false);

            return Either.Right<string, (bool, IList<IActivity>)>((add, activities));
        }

        private float BuildElapsedTime(IUser connectedUser, AppointmentRaw appointment)
        {
            // A repairman id that is missing or malformed becomes null, so only the administrator
            // branch can include that appointment.
            var repairmanId = Guid.TryParse(appointment.RepairmanId, out var guid) ? guid : (Guid?)null;
            if ((connectedUser.IsAdministrator && Toolkit.AppSettings.AdvancedSettings.ShowAllAppointmentsEndedEnabled) ||
                (repairmanId is {} && repairmanId.Value == connectedUser.Id))
            {
                // Executed dates take priority over planned ones. Reading the DateTime property
                // drops the offset before the elapsed time is calculated.
                var startDateTime = appointment.ExecutedStartDate is { } startDate
                    ? startDate.DateTime
                    : appointment.PlannedStartDate.DateTime;
                var endDateTime = appointment.ExecutedEndDate is { } endDate
                    ? endDate.DateTime
                    : appointment.PlannedEndDate.DateTime;
                
                return ActivityModel.CalculElapsedTime(appointment.WorkedTime, startDateTime, endDateTime);
            }

            // A hidden appointment returns 0, so it leaves the sum unchanged instead of being
            // filtered out.
            return 0;
        }
        
        private async Task<IActivity> BuildAppointment(IUser connectedUser, AppointmentRaw appointment)
        {
            // Guid.Parse throws on an invalid intervention id, and it does so before the
            // visibility check, even for appointments that would be hidden.
            var interventionId = Guid.Parse(appointment.InterventionId);
            var repairmanId = Guid.TryParse(appointment.RepairmanId, out var guid) ? guid : (Guid?)null;
            var status = AppointmentStatusHelper.ToEnum(appointment.Status);

            if ((connectedUser.IsAdministrator && Toolkit.AppSettings.AdvancedSettings.ShowAllAppointmentsEndedEnabled) ||
                (repairmanId is {} && repairmanId.Value == connectedUser.Id))
            {
                var intervention = await _interventionService.Get(interventionId, true).ConfigureAwait(false);
                // If the intervention lookup fails, the result is null rather than an error, just
                // as it is for a hidden appointment.
                if (intervention.IsLeft)
                    return null;

                // Planned and executed dates are passed separately, each without its offset, so
                // the model can tell whether the appointment was actually executed.
                return new ActivityModel(
                    repairmanId, appointment.PlannedStartDate.DateTime, appointment.PlannedEndDate.DateTime, 
                    appointment.ExecutedStartDate?.DateTime, appointment.ExecutedEndDate?.DateTime, 
                    status, appointment.WorkedTime, intervention.R);
            }
            
            return null;
        }
    }
}

/*
 * Deserialization target for an appointment read from a conflict payload, converted into a raw
 * appointment row bound to an intervention id that the caller supplies. Unlike the snake_case
 * classes nearby, the keys here are camelCase, and schedule-type is hyphenated.
 */
using System;
using Velvivio.Model.Appointment.Json;
using Velvivio.Model.Appointment.Raw;
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.Json
{
    public class InterventionAppointmentConflict
    {
        [JsonProperty("id")] public string Id { get; set; }
        /// <summary>
        /// Ignore only affects writing; when reading, a missing key simply leaves this null.
        /// </summary>
        [JsonProperty("repairmanId", NullValueHandling = NullValueHandling.Ignore)] public string RepairmanId { get; set; }
        [JsonProperty("status")] public AppointmentStatusJson Status { get; set; }
        [JsonProperty("schedule-type")] public AppointmentScheduleTypeJson ScheduleType { get; set; }
        /// <summary>
        /// The planned dates are non-nullable, so if either key is missing it becomes
        /// default(DateTimeOffset) instead of null.
        /// </summary>
        [JsonProperty("plannedStartDateTime")] public DateTimeOffset PlannedStartDateTime { get; set; }
        [JsonProperty("plannedEndDateTime")] public DateTimeOffset PlannedEndDateTime { get; set; }
        [JsonProperty("executedStartDateTime")] public DateTimeOffset? ExecutedStartDateTime { get; set; }
        [JsonProperty("executedEndDateTime")] public DateTimeOffset? ExecutedEndDateTime { get; set; }
        [JsonProperty("startingPoint")] public AppointmentStartingPointJson StartingPoint { get; set; }
        [JsonProperty("lastBreakEndDateTime")] public DateTimeOffset? LastBreakEndDateTime { get; set; }
        [JsonProperty("workedTime")] public float? WorkedTime { get; set; }

        /// <summary>
        /// The status, schedule-type and starting-point wrappers are dereferenced for their Value,
        /// so a payload missing any of them throws NullReferenceException here. The executed dates,
        /// the last break end and the worked time may stay null and are copied through as they are.
        /// </summary>
        public AppointmentRaw ToRaw(string interventionId)
        {
            return new AppointmentRaw
            {
                Id = Id,
                Status = Status.Value,
                ScheduleType = ScheduleType.Value,
                StartingPoint = StartingPoint.Value,
                RepairmanId = RepairmanId,
                PlannedStartDate = PlannedStartDateTime,
                PlannedEndDate = PlannedEndDateTime,
                InterventionId = interventionId,
                ExecutedStartDate = ExecutedStartDateTime,
                ExecutedEndDate = ExecutedEndDateTime,
                LastBreakEndDateTime = LastBreakEndDateTime,
                WorkedTime = WorkedTime
            };
        }
    }
}

/*
 * Flat form of an appointment shared by JSON transfer and the SQLite cache, filled by
 * AppointmentModel.ToRaw: ids and enums are strings and times are DateTimeOffset values. Id is the
 * primary key, and status, repairman and intervention ids are indexed for lookups.
 */
using System;
using Velvivio.Model.Cache;
using Newtonsoft.Json;
using SQLite;

namespace Velvivio.Model.Appointment.Raw
{
    public class AppointmentRaw : SQLiteObject
    {
        [JsonProperty("appointment_id"), PrimaryKey, Indexed]
        public string Id { get; set; }

        [JsonProperty("status"), Indexed] public string Status { get; set; }

        [JsonProperty("schedule_type")] public string ScheduleType { get; set; }

        [JsonProperty("starting_point")] public string StartingPoint { get; set; }

        /// <summary>
        /// Null when the appointment has no repairman assigned.
        /// </summary>
        [JsonProperty("repairman_id"), Indexed]
        public string RepairmanId { get; set; }

        [JsonProperty("planned_start_date_time")]
        public DateTimeOffset PlannedStartDate { get; set; }

        [JsonProperty("planned_end_date_time")]
        public DateTimeOffset PlannedEndDate { get; set; }

        [JsonProperty("intervention_id"), Indexed]
        public string InterventionId { get; set; }

        [JsonProperty("executed_start_date_time")]
        public DateTimeOffset? ExecutedStartDate { get; set; }

        [JsonProperty("executed_end_date_time")]
        public DateTimeOffset? ExecutedEndDate { get; set; }

        [JsonProperty("last_break_end_date_time")]
        public DateTimeOffset? LastBreakEndDateTime { get; set; }

        /// <summary>
        /// Accumulated minutes of work, null before any segment was counted.
        /// </summary>
        [JsonProperty("worked_time")]
        public float? WorkedTime { get; set; }
    }
}

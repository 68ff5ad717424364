/*
 * SQLite row for the planning settings, filled by PlanningSettingsJson.ToRaw. Each instance starts
 * with the primary key "PLANNING_SETTINGS", so the table holds at most one row under that key.
 */
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.Settings.Raw
{
    public class PlanningSettingsDetailRaw : SQLiteObject
    {
        public PlanningSettingsDetailRaw()
        {
            Id = "PLANNING_SETTINGS";
        }

        [PrimaryKey]
        public string Id { get; set; }
        public int TimeSlotInMins { get; set; }
        public int StartHour { get; set; }
        public int EndHour { get; set; }
        public bool DisplayWeekend { get; set; }
        public bool DisplayWeekNumbers { get; set; }
        public string PrefixInterventionDisplayId { get; set; }
        public int MinimumNumberInterventionDisplayId { get; set; }
    }
}

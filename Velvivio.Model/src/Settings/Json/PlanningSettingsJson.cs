/*
 * Receives planning settings from JSON and copies them into the SQLite row type. The setters are
 * private, but Json.NET still fills them because each property carries JsonProperty. Keys missing
 * from the JSON leave zero, false or null. ToRaw copies every value except UpdatedAt, and the row
 * keeps its fixed "PLANNING_SETTINGS" id.
 */
using Velvivio.Model.Settings.Raw;
using Newtonsoft.Json;

namespace Velvivio.Model.Settings.Json
{
    public class PlanningSettingsJson
    {

        [JsonProperty("time_slot_in_mins")]
        public int TimeSlotInMins { get; private set; }

        [JsonProperty("start_hour")]
        public int StartHour { get; private set; }

        [JsonProperty("end_hour")]
        public int EndHour { get; private set; }

        [JsonProperty("display_weekend")]
        public bool DisplayWeekend { get; private set; }

        [JsonProperty("display_week_numbers")]
        public bool DisplayWeekNumbers { get; private set; }

        [JsonProperty("prefix_intervention_display_id")]
        public string PrefixInterventionDisplayId { get; private set; }

        [JsonProperty("minimum_number_intervention_display_id")]
        public int MinimumNumberInterventionDisplayId { get; private set; }

        [JsonProperty("updated_at")]
        public string UpdatedAt { get; set; }

        public PlanningSettingsDetailRaw ToRaw()
        {
            return new PlanningSettingsDetailRaw
            {
                TimeSlotInMins = TimeSlotInMins,
                StartHour = StartHour,
                EndHour = EndHour,
                DisplayWeekend = DisplayWeekend,
                DisplayWeekNumbers = DisplayWeekNumbers,
                PrefixInterventionDisplayId = PrefixInterventionDisplayId,
                MinimumNumberInterventionDisplayId = MinimumNumberInterventionDisplayId,
            };
        }
    }
}

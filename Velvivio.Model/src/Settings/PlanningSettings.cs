/*
 * Immutable planning options: the time slot in minutes, the start and end hours, the weekend
 * display, and the prefix and minimum number used for intervention display ids. No ranges are
 * checked, so values arrive exactly as passed.
 */
namespace Velvivio.Model.Settings
{
    public class PlanningSettings : IPlanningSettings
    {
        public PlanningSettings(int timeSlotInMins, int startHour, int endHour, bool displayWeekend, string prefixInterventionDisplayId, int minimumNumberInterventionDisplayId)
        {
            TimeSlotInMins = timeSlotInMins;
            StartHour = startHour;
            EndHour = endHour;
            DisplayWeekend = displayWeekend;
            PrefixInterventionDisplayId = prefixInterventionDisplayId;
            MinimumNumberInterventionDisplayId = minimumNumberInterventionDisplayId;
        }

        public int TimeSlotInMins { get; }
        public int StartHour { get; }
        public int EndHour { get; }
        public bool DisplayWeekend { get; }
        public string PrefixInterventionDisplayId { get; }
        public int MinimumNumberInterventionDisplayId { get; }
    }
}

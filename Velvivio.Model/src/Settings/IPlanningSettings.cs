/*
 * Planning display settings: slot length in minutes, start and end hours, weekend display and the
 * intervention display-id format.
 */
using Velvivio.Toolkit.Extensions;

namespace Velvivio.Model.Settings
{
    public interface IPlanningSettings
    {
        int TimeSlotInMins { get; }
        int StartHour { get; }
        int EndHour { get; }
        bool DisplayWeekend { get; }
        string PrefixInterventionDisplayId { get; }
        int MinimumNumberInterventionDisplayId { get; }
    }
}

/*
 * Converts schedule types to and from the lowercase strings used in JSON and the cache.
 */
namespace Velvivio.Model.Appointment.ScheduleType
{
    public static class AppointmentScheduleTypeHelper
    {
        private const string Afternoon = "afternoon";
        private const string Morning = "morning";
        private const string FixedHour = "fixedhour";

        /// <summary>
        /// Unknown and any unnamed value give an empty string.
        /// </summary>
        public static string AsString(this AppointmentScheduleTypeEnum scheduleType)
        {
            switch (scheduleType)
            {
                case AppointmentScheduleTypeEnum.Afternoon:
                    return Afternoon;
                case AppointmentScheduleTypeEnum.Morning:
                    return Morning;
                case AppointmentScheduleTypeEnum.FixedHour:
                    return FixedHour;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "Morning", any other string or null gives
        /// Unknown; each named type survives a round trip through AsString.
        /// </summary>
        public static AppointmentScheduleTypeEnum ToEnum(string scheduleType)
        {
            switch (scheduleType)
            {
                case Afternoon:
                    return AppointmentScheduleTypeEnum.Afternoon;
                case Morning:
                    return AppointmentScheduleTypeEnum.Morning;
                case FixedHour:
                    return AppointmentScheduleTypeEnum.FixedHour;
                default:
                    return AppointmentScheduleTypeEnum.Unknown;
            }
        }
    }
}

/*
 * Converts appointment statuses to and from the lowercase strings used in JSON, the cache and
 * conflict data.
 */
namespace Velvivio.Model.Appointment.Status
{
    public static class AppointmentStatusHelper
    {
        private const string Planned = "planned";
        private const string OnBreak = "onbreak";
        private const string Started = "started";
        private const string Ended = "ended";
        private const string Cancelled = "cancelled";
        private const string Driving = "driving";

        /// <summary>
        /// Covers six named statuses; Unknown and unnamed values give an empty string.
        /// </summary>
        public static string AsString(this AppointmentStatusEnum status)
        {
            switch (status)
            {
                case AppointmentStatusEnum.Planned:
                    return Planned;
                case AppointmentStatusEnum.OnBreak:
                    return OnBreak;
                case AppointmentStatusEnum.Started:
                    return Started;
                case AppointmentStatusEnum.Ended:
                    return Ended;
                case AppointmentStatusEnum.Cancelled:
                    return Cancelled;
                case AppointmentStatusEnum.Driving:
                    return Driving;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "Started" or null gives Unknown; each of the
        /// six named statuses round-trips, and Unknown comes back as Unknown through the empty
        /// string.
        /// </summary>
        public static AppointmentStatusEnum ToEnum(string status)
        {
            switch (status)
            {
                case Planned:
                    return AppointmentStatusEnum.Planned;
                case OnBreak:
                    return AppointmentStatusEnum.OnBreak;
                case Started:
                    return AppointmentStatusEnum.Started;
                case Ended:
                    return AppointmentStatusEnum.Ended;
                case Cancelled:
                    return AppointmentStatusEnum.Cancelled;
                case Driving:
                    return AppointmentStatusEnum.Driving;
                default:
                    return AppointmentStatusEnum.Unknown;
            }
        }
    }
}

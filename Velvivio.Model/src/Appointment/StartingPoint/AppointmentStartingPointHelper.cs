/*
 * Converts appointment starting points to and from their snake_case strings and to localized
 * display labels.
 */
using Velvivio.Resource;

namespace Velvivio.Model.Appointment.StartingPoint
{
    public static class AppointmentStartingPointHelper
    {
        private const string FromCompany = "from_company";
        private const string FromHome = "from_home";
        private const string FromPreviousClient = "from_previous_client";
        private const string NotSpecified = "not_specified";

        /// <summary>
        /// NotSpecified has its own string, unlike the Unknown cases of the other helpers, and only
        /// values outside the enum give an empty string.
        /// </summary>
        public static string AsString(this AppointmentStartingPointEnum startingPoint)
        {
            switch (startingPoint)
            {
                case AppointmentStartingPointEnum.FromCompany:
                    return FromCompany;
                case AppointmentStartingPointEnum.FromHome:
                    return FromHome;
                case AppointmentStartingPointEnum.FromPreviousClient:
                    return FromPreviousClient;
                case AppointmentStartingPointEnum.NotSpecified:
                    return NotSpecified;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// "not_specified" has no case of its own but falls to the default, which returns
        /// NotSpecified anyway, as does null or any unrecognised or differently cased string, so
        /// every value round-trips.
        /// </summary>
        public static AppointmentStartingPointEnum ToEnum(string startingPoint)
        {
            switch (startingPoint)
            {
                case FromCompany:
                    return AppointmentStartingPointEnum.FromCompany;
                case FromHome:
                    return AppointmentStartingPointEnum.FromHome;
                case FromPreviousClient:
                    return AppointmentStartingPointEnum.FromPreviousClient;
                default:
                    return AppointmentStartingPointEnum.NotSpecified;
            }
        }

        /// <summary>
        /// Labels come from the app's localized resources; NotSpecified and unnamed values get an
        /// empty label rather than a text.
        /// </summary>
        public static string ToLabel(this AppointmentStartingPointEnum startingPoint)
        {
            switch (startingPoint)
            {
                case AppointmentStartingPointEnum.FromCompany:
                    return AppResources.StartingPointFromCompany;
                case AppointmentStartingPointEnum.FromHome:
                    return AppResources.StartingPointFromHome;
                case AppointmentStartingPointEnum.FromPreviousClient:
                    return AppResources.StartingPointFromPreviousClient;
                default:
                    return string.Empty;
            }
        }
    }
}

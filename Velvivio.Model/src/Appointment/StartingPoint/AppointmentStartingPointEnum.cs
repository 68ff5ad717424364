/*
 * Starting point of an appointment; NotSpecified is zero, the enum's default.
 */
namespace Velvivio.Model.Appointment.StartingPoint
{
    public enum AppointmentStartingPointEnum
    {
        NotSpecified = 0,
        FromCompany = 1,
        FromHome = 2,
        FromPreviousClient = 3
    }
}

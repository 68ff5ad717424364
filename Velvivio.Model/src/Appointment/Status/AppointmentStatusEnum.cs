/*
 * Lifecycle states of an appointment; Unknown is zero, so an unset status reads as Unknown.
 */
namespace Velvivio.Model.Appointment.Status
{
    public enum AppointmentStatusEnum
    {
        Unknown = 0,
        Planned = 1,
        OnBreak = 2,
        Started = 3,
        Ended = 4,
        Cancelled = 5,
        Driving = 6,
    }
}

/*
 * Explicit values fix each schedule type's number, with Unknown as zero.
 */
namespace Velvivio.Model.Appointment.ScheduleType
{
    public enum AppointmentScheduleTypeEnum
    {
        Unknown = 0,
        FixedHour = 1,
        Morning = 2,
        Afternoon = 3,
    }
}

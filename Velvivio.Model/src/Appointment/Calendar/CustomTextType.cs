/*
 * Tells how DetailExtended is to be rendered: plain text, spans or HTML.
 */
namespace Velvivio.Model.Appointment.Calendar
{
    public enum CustomTextType
    {
        Text,
        FormattedText,
        Html,
    }
}

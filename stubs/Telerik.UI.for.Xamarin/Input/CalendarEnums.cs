// Stand-in for Telerik UI for Xamarin calendar enums.
namespace Telerik.XamarinForms.Input
{
    public enum CalendarViewMode
    {
        Month,
        Week,
        Months,
        CompactDay,
        Agenda
    }

    public enum AppointmentDisplayMode
    {
        ShapeIndicatorBetweenSegments,
        ShapeIndicatorWithinSegment
    }

    public enum CalendarAppointmentShapeType
    {
        Ellipse,
        Rectangle
    }
}

// Stand-in for Telerik UI for Xamarin calendar style classes: plain property bags the calendar reads.
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    /// <summary>
    /// This stub draws no cells or shapes, so these values are only stored, while RadCalendar
    /// paints with them.
    /// </summary>
    public class CalendarCellStyle
    {
        public Color BackgroundColor { get; set; }

        public Color BorderColor { get; set; }

        public Thickness BorderThickness { get; set; }

        public double FontSize { get; set; }

        public Color TextColor { get; set; }

        public FontAttributes FontAttributes { get; set; }
    }

    public class CalendarAppointmentsStyle
    {
        public HorizontalLocation ShapesHorizontalLocation { get; set; }

        public VerticalLocation ShapesVerticalLocation { get; set; }

        public Orientation ShapesOrientation { get; set; }

        public Size ShapeSize { get; set; }

        public AppointmentDisplayMode DisplayMode { get; set; }

        public CalendarAppointmentShapeType ShapeType { get; set; }

        public int MaxCount { get; set; }

        public string MoreTextFormatString { get; set; }

        public Color MoreTextColor { get; set; }

        public bool ReserveIndicatorSpace { get; set; }
    }
}

// Stand-in for Telerik UI for Xamarin placement enums used by the calendar's appointment shapes.
namespace Telerik.XamarinForms.Common
{
    public enum HorizontalLocation
    {
        Left,
        Center,
        Right
    }

    public enum VerticalLocation
    {
        Top,
        Center,
        Bottom
    }

    public enum Orientation
    {
        Horizontal,
        Vertical
    }
}

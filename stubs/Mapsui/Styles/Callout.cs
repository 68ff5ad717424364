// Stand-in for Mapsui 4.x callout style enums.
namespace Mapsui.Styles
{
    public enum CalloutType
    {
        Single,
        Detail
    }

    public enum ArrowAlignment
    {
        Bottom,
        Left,
        Top,
        Right
    }
}

// Stand-in for Mapsui 4.x widgets: items drawn over the map at an aligned corner.
namespace Mapsui.Widgets
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom
    }

    public interface IWidget
    {
        HorizontalAlignment HorizontalAlignment { get; set; }

        VerticalAlignment VerticalAlignment { get; set; }
    }

    /// <summary>A text link over the map, such as an attribution.</summary>
    public class Hyperlink : IWidget
    {
        public HorizontalAlignment HorizontalAlignment { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        /// <summary>Horizontal offset from the aligned edge, in pixels.</summary>
        public double MarginX { get; set; }

        public string Text { get; set; }

        public string Url { get; set; }
    }
}

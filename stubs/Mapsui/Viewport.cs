// Stand-in for Mapsui 4.x Viewport: the visible window (centre, resolution in units per pixel, size in pixels).
namespace Mapsui
{
    public class Viewport
    {
        public double CenterX { get; internal set; }

        public double CenterY { get; internal set; }

        public double Resolution { get; internal set; }

        public double Width { get; internal set; }

        public double Height { get; internal set; }

        public bool HasSize => Width > 0 && Height > 0;
    }
}

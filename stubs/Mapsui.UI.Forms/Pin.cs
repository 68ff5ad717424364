// Stand-in for Mapsui.UI.Forms 4.x Pin: a marker of a MapView with a label, address, tag and callout.
using Xamarin.Forms;

namespace Mapsui.UI.Forms
{
    public enum PinType
    {
        Pin
    }

    public class Pin
    {
        public Pin(MapView mapView)
        {
            MapView = mapView;
            Callout = new Callout(this);
        }

        public MapView MapView { get; }

        public string Label { get; set; }

        public string Address { get; set; }

        public object Tag { get; set; }

        public PinType Type { get; set; }

        public Position Position { get; set; }

        public Color Color { get; set; } = Color.Red;

        public float Scale { get; set; } = 1f;

        /// <summary>Height of the marker in pixels before scaling.</summary>
        public double Height { get; set; } = 40;

        public Callout Callout { get; }

        public void ShowCallout()
        {
            Callout.IsVisible = true;
            if (MapView != null)
                MapView.SelectedPin = this;
        }

        public void HideCallout()
        {
            Callout.IsVisible = false;
            if (MapView != null && MapView.SelectedPin == this)
                MapView.SelectedPin = null;
        }
    }
}

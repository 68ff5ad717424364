// Stand-in for Mapsui.UI.Forms 4.x MapView: a plain ContentView holding the Map, its pins and the location layer, raising the click events.
using System;
using System.Collections.ObjectModel;
using Mapsui.UI.Objects;
using Xamarin.Forms;

namespace Mapsui.UI.Forms
{
    public class MapView : ContentView
    {
        public MapView()
        {
            Map = new Map();
            MyLocationLayer = new MyLocationLayer(this);
            Map.Layers.Add(MyLocationLayer);
        }

        public Map Map { get; }

        public MyLocationLayer MyLocationLayer { get; }

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public Pin SelectedPin { get; set; }

        public event EventHandler<MapClickedEventArgs> MapClicked;

        public event EventHandler<PinClickedEventArgs> PinClicked;

        /// <summary>Reports a tap on the map away from any pin (called by the platform or host).</summary>
        public void SendMapClicked(Position point, int numOfTaps = 1)
        {
            MapClicked?.Invoke(this, new MapClickedEventArgs(point, numOfTaps));
        }

        /// <summary>Reports a tap on a pin; an unhandled one goes on to the map as a map click.</summary>
        public void SendPinClicked(Pin pin, int numOfTaps = 1)
        {
            var args = new PinClickedEventArgs(pin, pin.Position, numOfTaps);
            PinClicked?.Invoke(this, args);
            if (!args.Handled)
                SendMapClicked(pin.Position, numOfTaps);
        }

        /// <summary>The viewport takes the size the view is laid out at.</summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > 0 && height > 0)
                Map.Navigator.SetSize(width, height);
        }
    }
}

// Stand-in for Mapsui.UI.Forms 4.x MyLocationLayer: the layer the MapView adds for the device's own position.
using System;
using System.Collections.Generic;
using Mapsui.Layers;
using Mapsui.UI.Forms;

namespace Mapsui.UI.Objects
{
    public class MyLocationLayer : ILayer
    {
        public MyLocationLayer(MapView mapView)
        {
            MapView = mapView;
        }

        public MapView MapView { get; }

        public string Name { get; set; } = "MyLocation";

        public IReadOnlyList<double> Resolutions => Array.Empty<double>();
    }
}

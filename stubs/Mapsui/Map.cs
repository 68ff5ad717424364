// Stand-in for Mapsui 4.x Map: layers, widgets, navigator and the Home action run when the viewport is first sized.
using System;
using System.Collections.Concurrent;
using System.Linq;
using Mapsui.Layers;
using Mapsui.Widgets;

namespace Mapsui
{
    public class Map
    {
        public Map()
        {
            Layers.Changed += (_, _) => UpdateResolutions();
            Navigator.SizeInitialized += (_, _) =>
            {
                Home?.Invoke(Navigator);
                ViewportInitialized?.Invoke(this, EventArgs.Empty);
            };
        }

        public LayerCollection Layers { get; } = new LayerCollection();

        public ConcurrentQueue<IWidget> Widgets { get; } = new ConcurrentQueue<IWidget>();

        public Navigator Navigator { get; } = new Navigator();

        /// <summary>Moves the navigator to the map's starting view.</summary>
        public Action<Navigator> Home { get; set; }

        public event EventHandler ViewportInitialized;

        private void UpdateResolutions()
        {
            var withResolutions = Layers.FirstOrDefault(l => l.Resolutions.Count > 0);
            if (withResolutions != null && Navigator.Resolutions.Count == 0)
                Navigator.Resolutions = withResolutions.Resolutions;
        }
    }
}

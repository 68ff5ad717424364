// Stand-in for Mapsui.Tiling 4.x TileLayer: a layer over a BruTile tile source, whose zoom levels give the map's resolutions.
using System.Collections.Generic;
using System.Linq;
using BruTile;
using Mapsui.Layers;

namespace Mapsui.Tiling.Layers
{
    public class TileLayer : ILayer
    {
        public TileLayer(ITileSource tileSource)
        {
            TileSource = tileSource;
            Resolutions = tileSource.Schema.Resolutions.Values
                .Select(r => r.UnitsPerPixel)
                .OrderByDescending(r => r)
                .ToList();
        }

        public ITileSource TileSource { get; }

        public string Name { get; set; }

        public IReadOnlyList<double> Resolutions { get; }
    }
}

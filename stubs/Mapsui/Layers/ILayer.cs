// Stand-in for Mapsui 4.x ILayer: a named map layer with its zoom resolutions.
using System.Collections.Generic;

namespace Mapsui.Layers
{
    public interface ILayer
    {
        string Name { get; set; }

        /// <summary>Units per pixel of each zoom level; empty when the layer has none.</summary>
        IReadOnlyList<double> Resolutions { get; }
    }
}

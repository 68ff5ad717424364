// Stand-in for Mapsui 4.x Navigator: moves and zooms the viewport, keeping the resolution within the layers' resolutions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mapsui
{
    public class Navigator
    {
        private IReadOnlyList<double> _resolutions = Array.Empty<double>();

        public Viewport Viewport { get; } = new Viewport();

        /// <summary>Zoom levels in units per pixel, largest first (taken from the first layer that has them).</summary>
        public IReadOnlyList<double> Resolutions
        {
            get => _resolutions;
            internal set
            {
                _resolutions = value.OrderByDescending(r => r).ToList();
                if (Viewport.Resolution <= 0 && _resolutions.Count > 0)
                    Viewport.Resolution = _resolutions[0];
            }
        }

        /// <summary>Raised once, when the viewport first gets a size.</summary>
        internal event EventHandler SizeInitialized;

        /// <summary>Called by the map control when it is laid out.</summary>
        public void SetSize(double width, double height)
        {
            var hadSize = Viewport.HasSize;
            Viewport.Width = width;
            Viewport.Height = height;
            if (!hadSize && Viewport.HasSize)
                SizeInitialized?.Invoke(this, EventArgs.Empty);
        }

        public void CenterOn(MPoint center)
        {
            Viewport.CenterX = center.X;
            Viewport.CenterY = center.Y;
        }

        public void ZoomTo(double resolution)
        {
            Viewport.Resolution = Limit(resolution);
        }

        public void CenterOnAndZoomTo(MPoint center, double resolution)
        {
            CenterOn(center);
            ZoomTo(resolution);
        }

        /// <summary>Centres on the box and picks the resolution that fits it in the viewport.</summary>
        public void ZoomToBox(MRect box)
        {
            CenterOn(box.Centroid);
            if (!Viewport.HasSize)
                return;

            var resolution = Math.Max(box.Width / Viewport.Width, box.Height / Viewport.Height);
            ZoomTo(resolution);
        }

        private double Limit(double resolution)
        {
            if (double.IsNaN(resolution) || double.IsInfinity(resolution))
                return Viewport.Resolution;
            if (_resolutions.Count == 0)
                return resolution > 0 ? resolution : Viewport.Resolution;

            return Math.Clamp(resolution, _resolutions[_resolutions.Count - 1], _resolutions[0]);
        }
    }
}

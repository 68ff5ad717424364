// Stand-in for Mapsui 4.x MRect: an axis-aligned box in map coordinates.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mapsui
{
    public class MRect
    {
        public MRect(double minX, double minY, double maxX, double maxY)
        {
            MinX = Math.Min(minX, maxX);
            MinY = Math.Min(minY, maxY);
            MaxX = Math.Max(minX, maxX);
            MaxY = Math.Max(minY, maxY);
        }

        /// <summary>The box bounding all the given boxes.</summary>
        public MRect(IEnumerable<MRect> rects)
        {
            var list = rects.ToList();
            if (list.Count == 0)
                throw new ArgumentException("At least one rect is needed.", nameof(rects));

            MinX = list.Min(r => r.MinX);
            MinY = list.Min(r => r.MinY);
            MaxX = list.Max(r => r.MaxX);
            MaxY = list.Max(r => r.MaxY);
        }

        public double MinX { get; }

        public double MinY { get; }

        public double MaxX { get; }

        public double MaxY { get; }

        public double Width => MaxX - MinX;

        public double Height => MaxY - MinY;

        public MPoint Centroid => new MPoint((MinX + MaxX) / 2, (MinY + MaxY) / 2);

        public override string ToString() => $"[{MinX}, {MinY}, {MaxX}, {MaxY}]";
    }
}

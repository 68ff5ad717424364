// Stand-in for Mapsui 4.x MPoint: a point in map coordinates (spherical mercator metres).
namespace Mapsui
{
    public class MPoint
    {
        public MPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }

        /// <summary>The zero-sized box at this point.</summary>
        public MRect MRect => new MRect(X, Y, X, Y);
    }
}

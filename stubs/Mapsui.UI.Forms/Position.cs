// Stand-in for Mapsui.UI.Forms 4.x Position: a latitude/longitude pair that converts to spherical mercator map coordinates.
using System;

namespace Mapsui.UI.Forms
{
    public struct Position
    {
        private const double EarthHalfCircumference = 20037508.342789244;

        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        /// <summary>The point in spherical mercator metres, the map's coordinates.</summary>
        public MPoint ToMapsui()
        {
            var x = Longitude * EarthHalfCircumference / 180;
            var y = Math.Log(Math.Tan((90 + Latitude) * Math.PI / 360)) / (Math.PI / 180) * EarthHalfCircumference / 180;
            return new MPoint(x, y);
        }

        public override string ToString() => $"{Latitude}, {Longitude}";
    }
}

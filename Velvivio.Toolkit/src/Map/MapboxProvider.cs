/*
 * Supplies map pieces: an OpenStreetMap raster tile layer in spherical Mercator, and two
 * attribution hyperlinks anchored bottom right. Each property read builds new objects, so callers
 * get a fresh layer or widget list every time. The tile URL uses the French OpenStreetMap server
 * when the current culture's language is French, and the main server otherwise.
 */
using BruTile;
using BruTile.Predefined;
using BruTile.Web;
using Mapsui.Tiling.Layers;
using Mapsui.Widgets;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Velvivio.Toolkit.Map {
    public static class MapboxProvider {
        /// <summary>
        /// One shared Random picks the tile subdomain.
        /// </summary>
        static readonly Random random = new Random();

        static readonly List<string> prefixes = new List<string> { "a", "b", "c" };

        public static IList<IWidget> AttributionWidgets {
            get {
                var list = new List<IWidget>();
                // MarginX 105 keeps this link from landing on the same spot as the other
                // bottom-right link.
                list.Add(new Hyperlink {
                    VerticalAlignment = Mapsui.Widgets.VerticalAlignment.Bottom,
                    HorizontalAlignment = Mapsui.Widgets.HorizontalAlignment.Right,
                    Url = "https://www.mapbox.com/about/maps/",
                    Text = "© Mapbox",
                    MarginX = 105
                });

                list.Add(new Hyperlink {
                    VerticalAlignment = Mapsui.Widgets.VerticalAlignment.Bottom,
                    HorizontalAlignment = Mapsui.Widgets.HorizontalAlignment.Right,
                    Url = "http://www.openstreetmap.org/about/",
                    Text = "© OpenStreetMap"
                });

                return list;
            }
        }

        public static TileLayer TileLayer => new TileLayer(CreateTileSource()) { Name = "OpenStreetMap" };

        /// <summary>
        /// Only the projection, URL template and name are supplied; the other arguments stay null.
        /// </summary>
        static HttpTileSource CreateTileSource() =>
            new HttpTileSource(
                new GlobalSphericalMercator(),
                GetUrl(),
                null,
                null,
                "OpenStreetMap",
                null
            );

        static string GetUrl() {
            if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "fr")
                return "https://" + GetPrefix() + ".tile.openstreetmap.fr/osmfr/{z}/{x}/{y}.png";

            return "https://" + GetPrefix() + ".tile.openstreetmap.org/{z}/{x}/{y}.png";
        }

        /// <summary>
        /// Picks a, b or c once per URL, so one tile source uses the same subdomain for all its
        /// tiles.
        /// </summary>
        static string GetPrefix() {
            return prefixes[random.Next(prefixes.Count)];
        }
    }
}

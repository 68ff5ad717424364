// Stand-in for the Mapbox geocoding and directions-matrix APIs: the data file's addresses and great-circle distances.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Velvivio.Server
{
    public static class Mapbox
    {
        public sealed record Place(string Street, string Zipcode, string City, List<string> Words, double Lon, double Lat, bool IsCity)
        {
            public string Label => string.Join(", ", new[] { Street, $"{Zipcode} {City}".Trim(), "France" }.Where(s => !string.IsNullOrWhiteSpace(s)));
        }

        private static readonly HashSet<string> Ignored = new() { "france", "fr", "cedex" };

        /// <summary>Lower-case words without accents or punctuation.</summary>
        public static List<string> Words(string text)
        {
            var sb = new StringBuilder();
            foreach (var c in (text ?? "").Normalize(NormalizationForm.FormD))
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(char.IsLetterOrDigit(c) ? char.ToLowerInvariant(c) : ' ');
            return sb.ToString().Split(' ', StringSplitOptions.RemoveEmptyEntries).Where(w => !Ignored.Contains(w)).ToList();
        }

        /// <summary>Customers' intervention addresses with their locations, then the data file's other places.</summary>
        public static IEnumerable<Place> Places()
        {
            foreach (var c in Api.S["customers"].All)
                if (c["intervention_address"] is JObject a && c["intervention_place_location"] is JObject l)
                    yield return Make((string)a["address"], (string)a["zipcode"], (string)a["city"], (double)l["longitude"], (double)l["latitude"]);
            foreach (var p in Api.S.Places)
                yield return Make((string)p["address"], (string)p["zipcode"], (string)p["city"], (double)p["longitude"], (double)p["latitude"]);
        }

        private static Place Make(string street, string zipcode, string city, double lon, double lat) =>
            new(street, zipcode, city, Words($"{street} {zipcode} {city}"), lon, lat, string.IsNullOrWhiteSpace(street));

        /// <summary>Ranks places by the share of query words they contain; exact search needs them all.</summary>
        public static IEnumerable<(Place Place, double Relevance)> Search(List<string> query, bool fuzzy)
        {
            if (query.Count == 0)
                return Enumerable.Empty<(Place, double)>();
            return Places()
                .Select(p => (Place: p, Hits: query.Count(p.Words.Contains)))
                .Select(x => (x.Place, Relevance: (double)x.Hits / query.Count, Cover: (double)x.Hits / Math.Max(1, x.Place.Words.Count)))
                .Where(x => fuzzy ? x.Relevance >= 0.6 : x.Relevance >= 0.999)
                .OrderByDescending(x => x.Relevance).ThenByDescending(x => x.Cover)
                .Select(x => (x.Place, Math.Round(x.Relevance, 3)));
        }

        public static Place Find(List<string> query, bool fuzzy) => Search(query, fuzzy).Select(x => x.Place).FirstOrDefault();

        private static JArray Point(double lon, double lat) => new(lon, lat);

        private static IResult Json(JToken body, int status = 200) =>
            Results.Content(body.ToString(Formatting.None), "application/json", Encoding.UTF8, status);

        public static IResult Geocode(Req r)
        {
            var text = r["query"];
            text = text.EndsWith(".json", StringComparison.OrdinalIgnoreCase) ? text[..^5] : text;
            var query = Words(text.Replace('+', ' '));
            var fuzzy = !string.Equals(r.Q["fuzzyMatch"], "false", StringComparison.OrdinalIgnoreCase);
            var limit = int.TryParse(r.Q["limit"], out var l) && l > 0 ? l : 5;
            var n = 0;
            // Candidates come only from the data file's places, whereas Mapbox geocodes against
            // its own worldwide data.
            var features = Search(query, fuzzy).Take(limit).Select(x => new JObject
            {
                ["id"] = (x.Place.IsCity ? "place." : "address.") + ++n,
                ["type"] = "Feature",
                ["place_type"] = new JArray(x.Place.IsCity ? "place" : "address"),
                ["relevance"] = x.Relevance,
                ["properties"] = new JObject { ["accuracy"] = x.Place.IsCity ? "approximate" : "rooftop" },
                ["text"] = x.Place.IsCity ? x.Place.City : x.Place.Street,
                ["place_name"] = x.Place.Label,
                ["center"] = Point(x.Place.Lon, x.Place.Lat),
                ["geometry"] = new JObject { ["type"] = "Point", ["coordinates"] = Point(x.Place.Lon, x.Place.Lat) },
                ["context"] = new JArray(
                    new JObject { ["id"] = "postcode." + n, ["text"] = x.Place.Zipcode ?? "" },
                    new JObject { ["id"] = "place." + n, ["text"] = x.Place.City ?? "" },
                    new JObject { ["id"] = "country." + n, ["text"] = "France", ["short_code"] = "fr" }),
            });
            return Json(new JObject
            {
                ["type"] = "FeatureCollection", ["query"] = new JArray(query), ["features"] = new JArray(features),
                ["attribution"] = "Velvivio server stand-in: addresses of the data file.",
            });
        }

        /// <summary>Great-circle distances (metres) and durations at 50 km/h (seconds) between every pair of points.</summary>
        public static IResult Matrix(Req r)
        {
            var points = new List<(double Lon, double Lat)>();
            foreach (var pair in r["coordinates"].Split(';'))
            {
                var xy = pair.Split(',');
                if (xy.Length != 2 || !double.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon)
                    || !double.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat))
                    return Json(new JObject { ["code"] = "InvalidInput", ["message"] = $"Coordinates '{pair}' are not lon,lat." }, 422);
                points.Add((lon, lat));
            }
            // Each distance is a straight great-circle figure, unlike Mapbox, which measures along
            // the road network. Two points 10 km apart as the crow flies come out as 10000 m here,
            // with a duration of 720 s at 50 km/h.
            var distances = points.Select(a => new JArray(points.Select(b => Math.Round(Haversine(a, b), 1)))).ToList();
            var waypoints = new JArray(points.Select(p => new JObject { ["name"] = "", ["location"] = Point(p.Lon, p.Lat), ["distance"] = 0 }));
            return Json(new JObject
            {
                ["code"] = "Ok",
                ["distances"] = new JArray(distances),
                ["durations"] = new JArray(distances.Select(row => new JArray(row.Select(d => Math.Round((double)d / (50000.0 / 3600), 1))))),
                ["sources"] = waypoints,
                ["destinations"] = waypoints.DeepClone(),
            });
        }

        private static double Haversine((double Lon, double Lat) a, (double Lon, double Lat) b)
        {
            const double earth = 6371008.8;
            double Rad(double d) => d * Math.PI / 180;
            var h = Math.Pow(Math.Sin(Rad(b.Lat - a.Lat) / 2), 2)
                + Math.Cos(Rad(a.Lat)) * Math.Cos(Rad(b.Lat)) * Math.Pow(Math.Sin(Rad(b.Lon - a.Lon) / 2), 2);
            return 2 * earth * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }
    }

    public static partial class Api
    {
        private static void RegisterMapbox()
        {
            // Both Mapbox routes are anonymous and no access_token is read, whereas the Mapbox
            // service refuses requests without a valid token.
            Get("geocoding/v5/mapbox.places/{query}", Mapbox.Geocode, anon: true);
            // The owner and profile segments are captured but never used, so every profile gets
            // the same answer, while Mapbox computes the matrix for the requested profile.
            Get("directions-matrix/v1/{owner}/{profile}/{coordinates}", Mapbox.Matrix, anon: true);
        }
    }
}

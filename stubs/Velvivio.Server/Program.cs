// Stand-in for the Velvivio back-office server and the Mapbox API: start, routing, envelope, auth and queries.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Velvivio.Server
{
    /// <summary>One request as the handlers see it.</summary>
    public sealed class Req
    {
        public Dictionary<string, string> P { get; } = new();
        public IQueryCollection Q { get; init; }
        public JToken Body { get; init; }
        public JObject User { get; set; }

        public string this[string name] => P[name];

        public DateTime? FromDate
        {
            get
            {
                var s = (string)Q["fromDate"];
                if (string.IsNullOrEmpty(s))
                    return null;
                return Store.ParseDate(s) ?? throw new ApiError(400, $"Bad fromDate '{s}'.");
            }
        }
    }

    public static partial class Api
    {
        private sealed record Route(string Verb, string[] Segs, bool Anon, Func<Req, object> Run);

        private static readonly List<Route> Routes = new();
        public static Store S { get; private set; }
        /// <summary>VELVIVIO_MAINTENANCE set: log-ins are answered read-only and commands 423.</summary>
        public static bool Maintenance { get; } = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("VELVIVIO_MAINTENANCE"));

        public static void Main(string[] args)
        {
            // The data file is the first argument that is neither an option nor an option's value.
            string dataPath = null;
            var options = new List<string>();
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("--"))
                {
                    options.Add(args[i]);
                    if (!args[i].Contains('=') && i + 1 < args.Length)
                        options.Add(args[++i]);
                }
                else
                    dataPath ??= args[i];
            }
            if (dataPath == null || !File.Exists(dataPath))
            {
                Console.Error.WriteLine($"usage: Velvivio.Server --urls http://127.0.0.1:5080 path/to/data.json (data file '{dataPath}' not found from {Environment.CurrentDirectory})");
                Environment.Exit(2);
            }

            S = new Store(dataPath);
            RegisterQueries();
            RegisterCommands();
            RegisterMapbox();
            Pdf.Init();

            var app = WebApplication.CreateBuilder(options.ToArray()).Build();
            app.Map("/{**path}", (Func<HttpContext, Task<IResult>>)Handle);
            Console.WriteLine($"Velvivio server stand-in: {dataPath}, {S.Tables.Values.Sum(t => t.All.Count())} rows.");
            app.Run();
        }

        private static void Get(string pattern, Func<Req, object> run, bool anon = false) => Add("GET", pattern, run, anon);
        private static void Cmd(string pattern, Func<Req, object> run, bool anon = false) => Add("CMD", pattern, run, anon);
        private static void Del(string pattern, Func<Req, object> run) => Add("DELETE", pattern, run, false);
        private static void Add(string verb, string pattern, Func<Req, object> run, bool anon) =>
            Routes.Add(new Route(verb, pattern.Split('/'), anon, run));

        private static async Task<IResult> Handle(HttpContext http)
        {
            var method = http.Request.Method.ToUpperInvariant();
            var verb = method is "POST" or "PUT" or "PATCH" ? "CMD" : method;
            var segs = (http.Request.Path.Value ?? "").Trim('/').Split('/');
            string text;
            try
            {
                text = await ReadBody(http.Request);
            }
            catch (Exception e)
            {
                return Envelope(400, null, "Unreadable body: " + e.Message);
            }

            lock (S.Lock)
            {
                try
                {
                    var body = string.IsNullOrWhiteSpace(text) ? null : Store.Parse(text);
                    // The matching route with the most literal segments wins ("client/equipment/type" over "client/{type}/{id}").
                    var (route, req) = Routes.Where(r => r.Verb == verb)
                        .Select(r => (Route: r, Req: new Req { Q = http.Request.Query, Body = body }))
                        .Where(x => Match(x.Route.Segs, segs, x.Req))
                        .OrderByDescending(x => x.Route.Segs.Count(s => !s.StartsWith('{')))
                        .FirstOrDefault();
                    if (route == null)
                        return Envelope(404, null, $"No route for {method} {http.Request.Path}.");
                    if (!route.Anon)
                    {
                        var auth = (string)http.Request.Headers.Authorization ?? "";
                        var token = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth.Substring(7).Trim() : "";
                        if (!S.Tokens.TryGetValue(token, out var userId) || S["users"].Get(userId) is not JObject user)
                            return Envelope(401, null, "Jeton d'authentification absent ou expiré.");
                        if ((bool?)user["is_activated"] == false)
                            return Envelope(403, null, "Ce compte est désactivé.", httpStatus: 200);
                        req.User = user;
                    }
                    if (Maintenance && verb != "GET" && !route.Segs.Contains("login"))
                        return Envelope(423, null, "Maintenance en cours : le serveur est en lecture seule.");
                    var result = route.Run(req);
                    if (result is IResult raw)
                        return raw;
                    return Envelope(200, ((JToken)result)?.DeepClone() ?? new JObject(), null);
                }
                catch (ApiError e)
                {
                    return Envelope(e.Status, e.Data, e.Message);
                }
                catch (JsonException e)
                {
                    return Envelope(400, null, "Malformed JSON: " + e.Message);
                }
                catch (Exception e) when (e is InvalidCastException or NullReferenceException or FormatException or ArgumentException)
                {
                    return Envelope(400, null, "Malformed request: " + e.Message);
                }
            }
        }

        private static bool Match(string[] pattern, string[] segs, Req req)
        {
            if (pattern.Length != segs.Length)
                return false;
            for (var i = 0; i < segs.Length; i++)
            {
                if (pattern[i].StartsWith('{'))
                    req.P[pattern[i].Trim('{', '}')] = segs[i];
                else if (!string.Equals(pattern[i], segs[i], StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            return true;
        }

        private static async Task<string> ReadBody(HttpRequest request)
        {
            Stream body = request.Body;
            if (string.Equals(request.Headers.ContentEncoding, "gzip", StringComparison.OrdinalIgnoreCase))
                body = new GZipStream(body, CompressionMode.Decompress);
            using var reader = new StreamReader(body, Encoding.UTF8);
            return await reader.ReadToEndAsync();
        }

        /// <summary>The app's HttpResult envelope; "data" is never null.</summary>
        public static IResult Envelope(int status, JToken data, string error, int? httpStatus = null)
        {
            var ok = status < 300;
            var body = new JObject
            {
                ["status"] = status, ["isSuccess"] = ok, ["is_success"] = ok,
                ["data"] = data ?? new JObject(), ["error"] = error,
            };
            return Results.Content(body.ToString(Formatting.None), "application/json", Encoding.UTF8, httpStatus ?? status);
        }

        private static IResult Base64File(string id) =>
            S.Files.TryGetValue(id, out var content) && content != null
                ? Results.Content(content, "text/plain", Encoding.ASCII)
                : Envelope(404, null, $"No file {id}.");

        // ----- Queries -----

        private static readonly (string Path, string Table)[] PagedFeeds =
        {
            ("travel-packages", "travel_packages"), ("intervention-types", "intervention_types"),
            ("custom-fields", "custom_fields"), ("event-types", "event_types"),
            ("service-deliveries", "service_deliveries"), ("labor-prices", "labor_prices"),
            ("clients", "customers"), ("clients/history", "customers_history"),
            ("equipments", "equipments"), ("equipments/types", "equipment_types"),
            ("equipments/marks", "equipment_marks"), ("equipments/categories", "equipment_categories"),
            ("equipments/energies", "equipment_energies"), ("equipments/attachments", "equipment_attachments"),
            ("appointments", "appointments"), ("events", "events"), ("interventions", "interventions"),
            ("interventions/equipments", "intervention_equipments"),
            ("interventions/attachments", "intervention_attachments"), ("catalogs", "catalogs"),
            ("categories", "part_categories"), ("parts", "parts"), ("categories/pictures", "part_category_pictures"),
            ("parts/pictures", "part_pictures"), ("invoices", "invoices"), ("invoices/items", "invoice_items"),
            ("invoices/attachments", "invoice_attachments"), ("intervention/reports", "intervention_reports"),
            ("intervention/reports/items", "intervention_report_items"),
            ("intervention/reports/attachments", "intervention_report_attachments"),
        };

        private const string Q6 = "query/api/v6/mobile/";

        private static void RegisterQueries()
        {
            foreach (var (path, table) in PagedFeeds)
                Get(Q6 + path, r => Page(r, table));
            Get(Q6 + "account/settings/general", _ => S["general_settings"].All.First());
            Get(Q6 + "account/settings/planning", _ => S["planning_settings"].All.First());
            Get(Q6 + "travel-options", _ => S["travel_options"].All.First());

            Get(Q6 + "user/access", r => new JObject { ["authorized"] = (bool?)r.User["is_activated"] ?? true });
            Get(Q6 + "user", r => r.User);
            Get(Q6 + "users", r => new JObject
            {
                ["latest_updated_date"] = Store.Ts(S["users"].LastChange),
                ["users"] = new JArray(S["users"].Since(r.FromDate)),
            });
            Get(Q6 + "outdated-data", OutdatedData);
            Get(Q6 + "deleted/rows", r => new JObject
            {
                ["latest_updated_date"] = Store.Ts(LastDeletion),
                ["deleted_rows"] = new JArray(S.Deleted.Where(d => r.FromDate == null || d.At >= r.FromDate)
                    .Select(d => new JObject { ["row_id"] = d.RowId, ["type"] = d.Type })),
            });

            Get("query/api/v1/mobile/version/latest", _ => new JObject
            {
                ["ios"] = new JObject { ["latest_version"] = S.MobileVersion },
                ["android"] = new JObject { ["latest_version"] = S.MobileVersion },
            }, anon: true);
            Get("query/api/v1/mobile/version/changelog", _ => Results.Content(
                $"<html><body><h1>Velvivio {S.MobileVersion}</h1><p>Version courante de l'application mobile.</p></body></html>",
                "text/html", Encoding.UTF8), anon: true);

            Get(Q6 + "client/{id}", r => S["customers"].Get(r["id"]) ?? throw new ApiError(404, "Client inconnu."));
            Get(Q6 + "intervention/{iid}/invoice", r => InvoiceOf(r["iid"]) ?? throw new ApiError(404, "Aucune facture."));
            Get(Q6 + "intervention/{iid}/report", r => ReportOf(r["iid"]) ?? throw new ApiError(404, "Aucun rapport."));
            Get(Q6 + "invoice/{id}/items", r => Children("invoice_items", "invoice_id", r["id"], "items"));
            Get(Q6 + "invoice/{id}/attachments", r => Children("invoice_attachments", "invoice_id", r["id"], "attachments"));
            Get(Q6 + "intervention/report/{id}/items", r => Children("intervention_report_items", "intervention_report_id", r["id"], "items"));
            Get(Q6 + "intervention/report/{id}/attachments", r => Children("intervention_report_attachments", "intervention_report_id", r["id"], "attachments"));
            Get(Q6 + "invoice/{id}/validate/available", r => ValidateAvailable("invoices", "invoice", "invoice_items", "invoice_attachments", "invoice_id", r["id"]));
            Get(Q6 + "intervention/report/{id}/validate/available", r => ValidateAvailable("intervention_reports", "intervention_report",
                "intervention_report_items", "intervention_report_attachments", "intervention_report_id", r["id"]));

            Get(Q6 + "intervention/{iid}/attachment/{aid}", r => Base64File(r["aid"]));
            Get(Q6 + "invoice/{iid}/attachment/{aid}", r => Base64File(r["aid"]));
            Get(Q6 + "intervention/report/{rid}/attachment/{aid}", r => Base64File(r["aid"]));
            Get(Q6 + "client/{cid}/equipment/{eid}/attachment/{aid}", r => Base64File(r["aid"]));
            Get(Q6 + "catalog/{cid}/category/{kid}/picture/{pid}", r => Base64File(r["pid"]));
            Get(Q6 + "catalog/{cid}/part/{kid}/picture/{pid}", r => Base64File(r["pid"]));

            Get("query/api/v1/invoice/print/{id}", r => Pdf.Invoice(S["invoices"].Get(r["id"]) ?? throw new ApiError(404, "Facture inconnue.")), anon: true);
            Get("query/api/v1/intervention/report/print/{id}", r => Pdf.Report(S["intervention_reports"].Get(r["id"]) ?? throw new ApiError(404, "Rapport inconnu.")), anon: true);
        }

        private static DateTime LastDeletion => S.Deleted.Count == 0 ? S.Started : S.Deleted.Max(d => d.At);

        /// <summary>PaginateData of the rows changed since fromDate, "page_size" may be given for trials.</summary>
        private static JObject Page(Req r, string name)
        {
            var table = S[name];
            var rows = table.Since(r.FromDate).Select(row => View(name, row)).ToList();
            var size = int.TryParse(r.Q["page_size"], out var ps) && ps > 0 ? ps : 50;
            var page = int.TryParse(r.Q["page"], out var p) && p > 0 ? p : 1;
            return new JObject
            {
                ["total_pages"] = Math.Max(1, (rows.Count + size - 1) / size),
                ["total_entries"] = rows.Count,
                ["page_size"] = size,
                ["page_number"] = page,
                ["latest_updated_date"] = Store.Ts(table.LastChange),
                ["entries"] = new JArray(rows.Skip((page - 1) * size).Take(size)),
            };
        }

        /// <summary>Rows as sent: interventions list their appointments.</summary>
        private static JObject View(string table, JObject row)
        {
            if (table != "interventions")
                return row;
            var copy = (JObject)row.DeepClone();
            copy["appointment_ids"] = new JArray(AppointmentsOf((string)row["intervention_id"]).Select(a => a["appointment_id"]));
            return copy;
        }

        private static JObject OutdatedData(Req r)
        {
            var flags = new JObject();
            foreach (var key in r.Q.Keys)
            {
                var snake = string.Concat(key.Select(c => char.IsUpper(c) ? "_" + char.ToLowerInvariant(c) : c.ToString()));
                var latest = snake == "cleanup" ? LastDeletion : S.Tables.TryGetValue(snake, out var t) ? t.LastChange : (DateTime?)null;
                var mark = Store.ParseDate(r.Q[key]);
                if (latest != null && mark != null)
                    flags[snake] = latest > mark;
            }
            return flags;
        }

        private static JObject Children(string table, string parentKey, string parentId, string listKey) => new()
        {
            ["latest_updated_date"] = Store.Ts(S[table].LastChange),
            [listKey] = new JArray(ChildrenOf(table, parentKey, parentId)),
        };

        public static List<JObject> ChildrenOf(string table, string parentKey, string parentId) =>
            S[table].Where(x => string.Equals((string)x[parentKey], parentId, StringComparison.OrdinalIgnoreCase))
                .OrderBy(x => (int?)x["line_number"] ?? 0).ToList();

        private static JObject ValidateAvailable(string table, string key, string items, string attachments, string parentKey, string id)
        {
            var doc = S[table].Get(id) ?? throw new ApiError(404, "Document inconnu.");
            var lines = ChildrenOf(items, parentKey, id);
            return new JObject
            {
                [key] = doc,
                ["attachments"] = new JArray(ChildrenOf(attachments, parentKey, id)),
                ["items"] = new JArray(lines),
                ["all_items_validated"] = lines.All(i => i["validator"] is JObject),
            };
        }

        public static List<JObject> AppointmentsOf(string interventionId) =>
            S["appointments"].Where(a => string.Equals((string)a["intervention_id"], interventionId, StringComparison.OrdinalIgnoreCase))
                .OrderBy(a => (string)a["planned_start_date_time"]).ToList();

        public static JObject InvoiceOf(string interventionId) =>
            S["invoices"].Where(i => string.Equals((string)i["intervention_id"], interventionId, StringComparison.OrdinalIgnoreCase)
                && (string)i["status"] != "archived").LastOrDefault();

        public static JObject ReportOf(string interventionId) =>
            S["intervention_reports"].Where(i => string.Equals((string)i["intervention_id"], interventionId, StringComparison.OrdinalIgnoreCase)
                && i["archive_date"]?.Type is null or JTokenType.Null).LastOrDefault();
    }
}

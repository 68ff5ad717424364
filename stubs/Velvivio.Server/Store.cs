// Stand-in for the Velvivio back-office database: in-memory tables loaded from the JSON data file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Velvivio.Server
{
    /// <summary>A failure answered with the envelope: the same code in the HTTP status and in "status".</summary>
    public sealed class ApiError : Exception
    {
        public ApiError(int status, string message, JToken data = null) : base(message)
        {
            Status = status;
            Data = data;
        }

        public int Status { get; }
        public new JToken Data { get; }
    }

    /// <summary>One category of rows keyed by id, each row stamped with the time of its last change.</summary>
    public sealed class Table
    {
        private readonly Store _store;
        private readonly Dictionary<string, JObject> _rows = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, DateTime> _stamps = new(StringComparer.OrdinalIgnoreCase);

        public Table(Store store, string name, string idKey, string deletedType)
        {
            _store = store;
            Name = name;
            IdKey = idKey;
            DeletedType = deletedType;
            LastChange = store.Started;
        }

        /// <summary>Data file key and outdated-data flag, e.g. "intervention_reports".</summary>
        public string Name { get; }
        public string IdKey { get; }
        /// <summary>Row type reported by deleted/rows, null for categories that are never deleted.</summary>
        public string DeletedType { get; }
        /// <summary>Latest insert, update or delete in this table.</summary>
        public DateTime LastChange { get; private set; }

        public IEnumerable<JObject> All => _rows.Values.OrderBy(r => _stamps[Id(r)]).ToList();

        public JObject Get(string id) => id != null && _rows.TryGetValue(id, out var row) ? row : null;

        public JObject Need(string id) => Get(id) ?? throw new ApiError(422, $"{Name} : identifiant {id} inconnu.");

        public IEnumerable<JObject> Where(Func<JObject, bool> predicate) => All.Where(predicate).ToList();

        public string Id(JObject row) => (string)row[IdKey];

        /// <summary>Inserts or replaces the row and stamps it now, so incremental sync sees it.</summary>
        public JObject Put(JObject row, DateTime? stamp = null)
        {
            var id = Id(row);
            if (string.IsNullOrEmpty(id) || !Guid.TryParse(id, out _))
                throw new ApiError(400, $"{Name}: '{IdKey}' must be a GUID.");
            _rows[id] = row;
            _stamps[id] = stamp ?? _store.Now();
            if (_stamps[id] > LastChange)
                LastChange = _stamps[id];
            return row;
        }

        public bool Delete(string id)
        {
            if (!_rows.Remove(id ?? ""))
                return false;
            _stamps.Remove(id);
            LastChange = _store.Now();
            if (DeletedType != null)
                _store.Deleted.Add((id, DeletedType, LastChange));
            _store.Files.Remove(id);
            return true;
        }

        public IEnumerable<JObject> Since(DateTime? from) =>
            from == null ? All : All.Where(r => _stamps[Id(r)] >= from.Value).ToList();
    }

    /// <summary>The whole data set: tables, stored files, passwords and issued tokens.</summary>
    public sealed class Store
    {
        /// <summary>Data file key, id property, deleted/rows type (null: never deleted through it).</summary>
        private static readonly (string Name, string IdKey, string DeletedType)[] Categories =
        {
            ("general_settings", "id", null), ("planning_settings", "id", null), ("travel_options", "id", null),
            ("intervention_types", "intervention_type_id", "intervention_type"),
            ("custom_fields", "custom_field_id", "custom_field"), ("event_types", "event_type_id", "event_type"),
            ("service_deliveries", "service_delivery_id", "service_delivery_item"),
            ("labor_prices", "labor_price_id", "labor_price_item"),
            ("travel_packages", "travel_package_id", "travel_package_item"), ("users", "user_id", "user"),
            ("customers", "id", null), ("customers_history", "client_history_item_id", null),
            ("appointments", "appointment_id", null), ("events", "event_id", "event"),
            ("interventions", "intervention_id", null),
            ("intervention_attachments", "attachment_id", "intervention_attachment"),
            ("intervention_equipments", "intervention_equipment_id", "intervention_equipment"),
            ("catalogs", "catalog_id", null), ("part_categories", "category_id", "category"),
            ("parts", "part_id", "part"), ("part_category_pictures", "picture_id", "category_picture"),
            ("part_pictures", "picture_id", "part_picture"),
            ("invoice_attachments", "attachment_id", "invoice_attachment"),
            ("invoice_items", "invoice_item_id", "invoice_item"), ("invoices", "invoice_id", null),
            ("intervention_report_attachments", "attachment_id", "intervention_report_attachment"),
            ("intervention_report_items", "intervention_report_item_id", "intervention_report_item"),
            ("intervention_reports", "intervention_report_id", null),
            ("equipments", "client_equipment_id", "equipment"), ("equipment_marks", "mark_id", "equipment_mark"),
            ("equipment_energies", "energy_id", null), ("equipment_categories", "category_id", "equipment_category"),
            ("equipment_types", "type_id", "equipment_type"),
            ("equipment_attachments", "attachment_id", "equipment_attachment"),
        };

        private static readonly JsonSerializerSettings JsonSettings = new() { DateParseHandling = DateParseHandling.None };
        private DateTime _last;

        public Store(string path)
        {
            Started = Now();
            foreach (var (name, idKey, deletedType) in Categories)
                Tables[name] = new Table(this, name, idKey, deletedType);

            var data = (JObject)Parse(File.ReadAllText(path));
            // "shift_dates_from": the file's dates move by whole days so that this day is today.
            if (ParseDate((string)data["shift_dates_from"]) is { } reference)
            {
                var days = (DateTime.Now.Date - reference.Date).Days;
                foreach (var v in data.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.String && Regex.IsMatch((string)v, @"^\d{4}-\d\d-\d\dT")).ToList())
                    v.Value = Ts(ParseDate((string)v).Value.AddDays(days));
            }
            foreach (var table in Tables.Values)
            {
                var token = data[table.Name];
                var rows = token is JArray array ? array.Cast<JObject>() : token is JObject one ? new[] { one } : Array.Empty<JObject>();
                foreach (var row in rows)
                {
                    if (table.IdKey == "id" && row["id"] == null)
                        row["id"] = Guid.Empty.ToString();
                    // Secrets and file contents are kept apart from the rows the app receives.
                    if (row.Remove("content", out var content))
                        Files[table.Id(row)] = (string)content;
                    if (row.Remove("password", out var password))
                        Passwords[table.Id(row)] = (string)password;
                    table.Put(row, Started.AddSeconds(-1));
                }
            }
            MobileVersion = (string)data["mobile_version"] ?? "1.0.0";
            Places = (data["places"] as JArray)?.Cast<JObject>().ToList() ?? new List<JObject>();
            // Settings rows carry their own update date in the wire format; the app never changes them.
            foreach (var (name, key) in new[] { ("general_settings", "updated_at"), ("planning_settings", "updated_at"), ("travel_options", "last_updated_at") })
                this[name].All.First()[key] = Ts(Started);
        }

        public readonly object Lock = new();
        public DateTime Started { get; }
        public Dictionary<string, Table> Tables { get; } = new();
        public List<(string RowId, string Type, DateTime At)> Deleted { get; } = new();
        /// <summary>Base64 contents of attachments, pictures and signatures, by id.</summary>
        public Dictionary<string, string> Files { get; } = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>Facts the app never reads back (validations, generation), shown on the PDFs.</summary>
        public Dictionary<string, JObject> Meta { get; } = new(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Passwords { get; } = new(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Tokens { get; } = new();
        public List<JObject> Places { get; }
        public string MobileVersion { get; }

        public Table this[string name] => Tables[name];

        public JObject MetaOf(string id) => Meta.TryGetValue(id, out var m) ? m : Meta[id] = new JObject();

        /// <summary>Current UTC time to the second, strictly increasing, so every change is newer than every mark.</summary>
        public DateTime Now()
        {
            var now = DateTime.UtcNow;
            now = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
            _last = now > _last ? now : _last.AddSeconds(1);
            return _last;
        }

        public static string Ts(DateTime utc) => utc.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);

        public static JToken Parse(string json) => JsonConvert.DeserializeObject<JToken>(json, JsonSettings);

        /// <summary>Reads any ISO-8601 date or the app's "yyyy-MM-dd HH:mm:ss" (UTC) marks.</summary>
        public static DateTime? ParseDate(string s) =>
            DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var d) ? d.UtcDateTime : null;

        /// <summary>A client date as stored and sent back: UTC, "yyyy-MM-ddTHH:mm:ssZ".</summary>
        public static JToken Date(JToken t)
        {
            var d = t == null || t.Type == JTokenType.Null ? null : ParseDate((string)t);
            return d == null ? JValue.CreateNull() : Ts(d.Value);
        }
    }
}

// Stand-in for the Velvivio back-office server: login and the commands that change the stored data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace Velvivio.Server
{
    public static partial class Api
    {
        private static readonly string[] Active = { "planned", "started", "onbreak" };
        private static JObject Ok => new();
        private static JValue Null => JValue.CreateNull();

        /// <summary>The value under key, unwrapping the app's {"value": x} wrappers.</summary>
        private static JToken V(JToken body, string key)
        {
            var t = body?[key];
            return t is JObject o && o.Count == 1 && o.ContainsKey("value") ? o["value"] : t;
        }

        private static string Str(JToken body, string key) => V(body, key) is JValue { Type: not JTokenType.Null } v ? (string)v : null;
        private static JObject Body(Req r) => r.Body as JObject ?? throw new ApiError(400, "Un corps JSON est attendu.");
        private static JObject Obj(Req r) => r.Body as JObject ?? new JObject();
        private static bool Is(JToken t, string s) => string.Equals((string)t, s, StringComparison.OrdinalIgnoreCase);
        private static string NowTs => Store.Ts(DateTime.UtcNow);

        /// <summary>Copies the listed keys that the body carries, unwrapped, onto the row.</summary>
        private static void Copy(JObject row, JObject body, params string[] keys)
        {
            foreach (var key in keys)
                if (body.ContainsKey(key))
                    row[key] = V(body, key)?.DeepClone() ?? Null;
        }

        private static void RegisterCommands()
        {
            Cmd("command/auth/mobile/login", Login, anon: true);
            Cmd("command/auth/register", Register, anon: true);
            // Back office: an account (de)activated while its phone is signed in, {"value": false}.
            Cmd("command/v1/user/{id}/activation", r =>
            {
                var user = S["users"].Need(r["id"]);
                user["is_activated"] = (bool?)V(Body(r), "value") ?? throw new ApiError(400, "Valeur manquante.");
                return Saved("users", user);
            });

            // Customers and their equipment.
            Cmd("command/v1/client/{type}", r => SaveCustomer(r, (string)Body(r)["id"]));
            Cmd("command/v1/client/{type}/{id}", r => SaveCustomer(r, r["id"]));
            Cmd("command/v1/client/{id}/intervention-place-location", r =>
            {
                var c = S["customers"].Need(r["id"]);
                c["intervention_place_location"] = V(Body(r), "value")?.DeepClone() ?? Null;
                return Saved("customers", c);
            });
            Cmd("command/v1/client/equipment/type", r => Upsert("equipment_types", Body(r), "type_id", "mark_id", "name"));
            Cmd("command/v1/client/equipment/mark", r => Upsert("equipment_marks", Body(r), "mark_id", "name"));
            Cmd("command/v1/client/equipment/category", r => Upsert("equipment_categories", Body(r), "category_id", "name"));
            Cmd("command/v1/client/{cid}/equipment", r => SaveEquipment(r, (string)Body(r)["equipment_id"]));
            Cmd("command/v1/client/{cid}/equipment/{id}", r => SaveEquipment(r, r["id"]));
            Del("command/v1/client/{cid}/equipment/{id}", r =>
            {
                // Equipment named on an intervention is refused, as the app reads a 421.
                if ((bool?)S["equipments"].Need(r["id"])["is_used"] == true)
                    throw new ApiError(421, "L'équipement est utilisé.");
                foreach (var a in ChildrenOf("equipment_attachments", "equipment_id", r["id"]))
                    S["equipment_attachments"].Delete((string)a["attachment_id"]);
                return Remove("equipments", r["id"]);
            });
            Cmd("command/v1/client/{cid}/equipment/{eid}/attachment", r => SaveAttachment("equipment_attachments", Body(r), (string)Body(r)["id"],
                new JObject { ["client_id"] = r["cid"], ["equipment_id"] = S["equipments"].Need(r["eid"])["client_equipment_id"] }));
            Del("command/v1/client/{cid}/equipment/{eid}/attachment/{aid}", r => Remove("equipment_attachments", r["aid"]));

            // Interventions and their appointments.
            const string M = "command/v1/mobile/intervention/";
            Cmd("command/v1/intervention", r => { CreateIntervention(Body(r), "toschedule"); return Ok; });
            Cmd("command/v1/intervention/{id}", UpdateIntervention);
            Cmd(M + "plan", r => CreateWithAppointment(r, start: false));
            Cmd(M + "start", r => CreateWithAppointment(r, start: true));
            Cmd(M + "{iid}/appointment", r => { NewAppointment(Iv(r), Body(r)); return Ok; });
            Cmd(M + "{iid}/appointment/{aid}/start", r => StartAppointment(Iv(r), Appt(r), Body(r)));
            Cmd(M + "{iid}/appointment/{aid}/suspend", r => Transition(r, "onbreak", new[] { "started" }));
            Cmd(M + "{iid}/appointment/{aid}/resume", r => Transition(r, "started", new[] { "onbreak" }));
            Cmd(M + "{iid}/appointment/{aid}/end", r => Transition(r, "ended", new[] { "started", "onbreak", "planned" }));
            Cmd(M + "{iid}/appointment/{aid}/cancel", r => Transition(r, "cancelled", new[] { "planned", "started", "onbreak" }));
            Cmd(M + "{iid}/appointment/{aid}/replace", ReplaceAppointment);
            Cmd(M + "{iid}/waiting-for-payment", WaitingForPayment);
            Cmd(M + "{iid}/paid", r => SetStatus(Iv(r), "paid", "waitingforpayment", "ongoing", "processed", "planned"));
            Cmd(M + "{iid}/appointments/cancel", r =>
            {
                var iv = Iv(r);
                Guard(iv, !Is(iv["intervention_status"], "paid") && !Is(iv["intervention_status"], "cancelled"));
                CancelOpenAppointments(iv);
                return SetStatus(iv, "toschedule", "toschedule", "planned", "ongoing", "waitingforpayment", "processed");
            });
            Cmd(M + "{iid}/back-plan", BackPlan);
            Cmd(M + "{iid}/to-schedule/start", StartToSchedule);
            Cmd(M + "{iid}/cancel", r =>
            {
                var iv = Iv(r);
                Guard(iv, !Is(iv["intervention_status"], "paid"));
                CancelOpenAppointments(iv);
                return SetStatus(iv, "cancelled", "toschedule", "planned", "ongoing", "waitingforpayment", "processed");
            });
            Cmd("command/v1/intervention/{iid}/custom-field/{name}", SetCustomField);
            Cmd("command/v1/intervention/{iid}/equipment", r =>
            {
                var b = Body(r);
                var iv = Iv(r);
                var equipment = S["equipments"].Need(Str(b, "equipment_id"));
                equipment["is_used"] = true;
                Saved("equipments", equipment);
                var row = new JObject { ["intervention_equipment_id"] = b["id"], ["intervention_id"] = iv["intervention_id"], ["equipment_id"] = equipment["client_equipment_id"] };
                return S["intervention_equipments"].Get((string)b["id"]) != null ? Ok : Saved("intervention_equipments", row);
            });
            Del("command/v1/intervention/{iid}/equipment/{eid}", r =>
            {
                foreach (var link in S["intervention_equipments"].Where(l => Is(l["intervention_id"], r["iid"]) && Is(l["equipment_id"], r["eid"])))
                    S["intervention_equipments"].Delete((string)link["intervention_equipment_id"]);
                return Ok;
            });
            Cmd("command/v1/intervention/{iid}/attachment", r => SaveAttachment("intervention_attachments", Body(r), (string)Body(r)["id"],
                new JObject { ["intervention_id"] = Iv(r)["intervention_id"] }));
            Cmd("command/v1/intervention/{iid}/attachment/{aid}", r => SaveAttachment("intervention_attachments", Body(r), r["aid"], null));
            Del("command/v1/intervention/{iid}/attachment/{aid}", r => Remove("intervention_attachments", r["aid"]));

            // Events.
            Cmd("command/v1/event", r =>
            {
                var b = Body(r);
                if (S["events"].Get((string)b["event_id"]) != null)
                    return Ok;
                var row = new JObject { ["event_id"] = b["event_id"], ["user_id"] = b["user_id"], ["recurrence_id"] = Null, ["status"] = "planned" };
                Copy(row, b, "comment", "type");
                row["start_datetime"] = Store.Date(b["start_datetime"]);
                row["end_datetime"] = Store.Date(b["end_datetime"]);
                return Saved("events", row);
            });
            Cmd("command/v1/event/{id}", r =>
            {
                var e = S["events"].Need(r["id"]);
                Copy(e, Body(r), "type", "status", "comment");
                return Saved("events", e);
            });
            Cmd("command/v1/event/{id}/recurrent/cancel", r =>
            {
                var e = S["events"].Need(r["id"]);
                e["status"] = "cancelled";
                return Saved("events", e);
            });

            // Invoices and intervention reports share their item, attachment and validation commands.
            Cmd("command/v1/invoice", CreateInvoice);
            Cmd("command/v1/invoice/{id}/status", r => SetField("invoices", r["id"], "status", Str(Body(r), "value")));
            Cmd("command/v1/invoice/{id}/payment", r =>
            {
                SetField("invoices", r["id"], "payment_method", Str(Body(r), "value"));
                return SetField("invoices", r["id"], "status", "paid");
            });
            Cmd("command/v1/intervention/report", CreateReport);
            Cmd("command/v1/mobile/intervention/report/{id}/transfer", Transfer);
            foreach (var d in new[] { Invoice, Report })
            {
                var doc = d;
                Cmd(doc.Path + "/{id}/generate", r => Generate(doc, r["id"]));
                Cmd(doc.Path + "/{id}/company/validation", r => Validate(doc, r["id"], "company", Body(r)));
                Cmd(doc.Path + "/{id}/client/validation", r => Validate(doc, r["id"], "client", Body(r)));
                Cmd(doc.Path + "/{id}/item", r => SaveItem(doc, r["id"], (string)Body(r)[doc.ItemId], Body(r)));
                Cmd(doc.Path + "/{id}/item/{item}", r => SaveItem(doc, r["id"], r["item"], Body(r)));
                Del(doc.Path + "/{id}/item/{item}", r => Remove(doc.Items, r["item"]));
                Cmd(doc.Path + "/{id}/items/reorder", r => ReorderItems(doc, r));
                Cmd(doc.Path + "/{id}/items/validate", r => ValidateItems(doc, r));
                Cmd(doc.Path + "/{id}/attachment", r => SaveAttachment(doc.Attachments, Body(r), (string)Body(r)["id"],
                    new JObject { [doc.Key] = S[doc.Table].Need(r["id"])[doc.Key] }));
                Cmd(doc.Path + "/{id}/attachment/{aid}", r => SaveAttachment(doc.Attachments, Body(r), r["aid"], null));
                Del(doc.Path + "/{id}/attachment/{aid}", r => Remove(doc.Attachments, r["aid"]));
            }
        }

        // ----- Authentication -----

        private static object Login(Req r)
        {
            var b = Body(r);
            var name = Str(b, "username") ?? Str(b, "email") ?? "";
            var user = S["users"].All.FirstOrDefault(u => Is(u["username"], name) || Is(u["email"], name));
            if (user == null || !S.Passwords.TryGetValue((string)user["user_id"], out var password) || password != Str(b, "password"))
                return Envelope(401, null, "Identifiant ou mot de passe incorrect.", httpStatus: 200);
            if ((bool?)user["is_activated"] == false)
                return Envelope(403, null, "Ce compte est désactivé.", httpStatus: 200);
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            S.Tokens[token] = (string)user["user_id"];
            return new JObject { ["token"] = token, ["is_readonly"] = Maintenance };
        }

        private static object Register(Req r)
        {
            var b = Body(r);
            var username = Str(b, "username");
            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrEmpty(Str(b, "password")))
                return Envelope(422, null, "Nom d'utilisateur et mot de passe obligatoires.", httpStatus: 200);
            if (S["users"].All.Any(u => Is(u["username"], username) || Is(u["email"], Str(b, "email"))))
                return Envelope(409, null, "Ce nom d'utilisateur ou cet e-mail est déjà utilisé.", httpStatus: 200);
            var id = Guid.NewGuid().ToString();
            S.Passwords[id] = Str(b, "password");
            Saved("users", new JObject
            {
                ["user_id"] = id, ["username"] = username, ["firstname"] = Str(b, "firstname"), ["lastname"] = Str(b, "lastname"),
                ["email"] = Str(b, "email"), ["role_type"] = "administrator", ["phone_number"] = Str(b, "phone"),
                ["color"] = Str(b, "color") ?? "#1C84C6", ["authorized_actions"] = new JArray("access_mobile", "show_clients_mobile"),
                ["is_assignable_to_interventions"] = true, ["is_assignable_to_events"] = true, ["is_activated"] = true,
                ["default_labor_price_id"] = Null,
            });
            return new JObject { ["successMessage"] = $"Le compte {username} a été créé." };
        }

        // ----- Generic helpers -----

        private static JObject Saved(string table, JObject row)
        {
            S[table].Put(row);
            if (table == "interventions")
                InterventionHistory(row);
            return Ok;
        }

        private static JObject Upsert(string table, JObject body, params string[] keys)
        {
            var row = S[table].Get((string)body[keys[0]]) ?? new JObject();
            Copy(row, body, keys);
            return Saved(table, row);
        }

        private static JObject Remove(string table, string id)
        {
            S[table].Delete(id);
            return Ok;
        }

        private static JObject SetField(string table, string id, string key, string value)
        {
            var row = S[table].Need(id);
            row[key] = value ?? throw new ApiError(400, "Valeur manquante.");
            Saved(table, row);
            if (table == "invoices")
                InvoiceHistory(row);
            return Ok;
        }

        /// <summary>Attachment row and its base64 content; "fields" holds the parent keys of a new one.</summary>
        private static JObject SaveAttachment(string table, JObject body, string id, JObject fields)
        {
            var row = S[table].Get(id);
            if (row == null && fields == null)
                throw new ApiError(422, "Pièce jointe inconnue.");
            row ??= new JObject { ["attachment_id"] = id };
            foreach (var p in fields?.Properties() ?? Enumerable.Empty<JProperty>())
                row[p.Name] = p.Value;
            Copy(row, body, "name", "file_extension", "display_type", "is_added_in_appendix");
            if (Str(body, "content") is { Length: > 0 } content)
                S.Files[id] = content;
            return Saved(table, row);
        }

        // ----- Customers and equipment -----

        private static JObject SaveCustomer(Req r, string id)
        {
            var b = Body(r);
            var type = r["type"].ToLowerInvariant();
            if (type != "company" && type != "regular")
                throw new ApiError(400, "Type de client inconnu.");
            var c = S["customers"].Get(id) ?? new JObject
            {
                ["id"] = id, ["external_id"] = "", ["owner"] = true, ["intervention_place_location"] = Null,
                ["is_blocked"] = false, ["has_tenants"] = false, ["tenant_of"] = Null,
            };
            c["client_type"] = type;
            c["company_name"] = type == "company" ? Str(b, "companyName") ?? Str(b, "company_name") ?? "" : Null;
            Copy(c, b, "owner", "civility", "firstname", "lastname", "billing_address", "intervention_address", "email", "phone",
                "phone_country_code", "mobile_phone", "mobile_phone_country_code", "notes");
            if (c["intervention_place_location"].Type == JTokenType.Null && c["intervention_address"] is JObject a
                && Mapbox.Find(Mapbox.Words($"{a["address"]} {a["zipcode"]} {a["city"]}"), fuzzy: false) is { } place)
                c["intervention_place_location"] = new JObject { ["longitude"] = place.Lon, ["latitude"] = place.Lat };
            return Saved("customers", c);
        }

        private static JObject SaveEquipment(Req r, string id)
        {
            var b = Body(r);
            S["customers"].Need(r["cid"]);
            var e = S["equipments"].Get(id) ?? new JObject
            {
                ["client_equipment_id"] = id, ["mark_id"] = Null, ["type_id"] = Null, ["category_id"] = Null, ["energy_id"] = Null, ["is_used"] = false,
            };
            e["client_id"] = r["cid"];
            Copy(e, b, "mark_id", "type_id", "category_id", "energy_id", "name", "power", "reference", "is_installed_by_account",
                "support_phone", "support_phone_country_code", "observations");
            if (b.ContainsKey("installation_date"))
            {
                var date = V(b, "installation_date") as JObject;
                foreach (var part in new[] { "year", "month", "day" })
                    e["installation_date_" + part] = date?[part]?.DeepClone() ?? Null;
            }
            return Saved("equipments", e);
        }

        // ----- Interventions and appointments -----

        private static JObject Iv(Req r) => S["interventions"].Need(r["iid"]);

        private static JObject Appt(Req r)
        {
            var a = S["appointments"].Need(r["aid"]);
            if (!Is(a["intervention_id"], r["iid"]))
                throw new ApiError(422, "Ce rendez-vous n'appartient pas à cette intervention.");
            return a;
        }

        /// <summary>A transition that the stored state forbids answers 409 with the server's view of the intervention.</summary>
        private static void Guard(JObject iv, bool allowed)
        {
            if (!allowed)
                throw new ApiError(409, "L'intervention a été modifiée sur le serveur.", InterventionConflict(iv));
        }

        private static JObject CreateIntervention(JObject b, string status)
        {
            var id = (string)b["intervention_id"];
            if (S["interventions"].Get(id) is { } existing)
                return existing;
            var iv = new JObject
            {
                ["intervention_id"] = id, ["creation_date"] = Store.Date(b["creation_date"]), ["display_id"] = NextDisplayId(),
                ["owner_id"] = b["owner_id"], ["service_delivery_id"] = Null, ["intervention_type"] = b["type"]?.DeepClone() ?? Null,
                ["intervention_status"] = Str(b, "status") ?? status, ["intervention_priority"] = Str(b, "priority") ?? "normal",
                ["customer_requests"] = Str(b, "customer_requests") ?? "", ["internal_notes"] = Str(b, "internal_notes") ?? "",
                ["custom_contact"] = Null, ["deadline_date"] = Null, ["client_id"] = S["customers"].Need(Str(b, "client_id"))["id"],
                ["maintenance_contract_id"] = Null, ["reopen_date"] = Null,
                ["custom_fields"] = new JArray(S["custom_fields"].Where(f => Is(f["assignment"], "intervention")).Select(f => new JObject
                {
                    ["internal_name"] = f["internal_name"], ["name"] = f["name"], ["value"] = "", ["is_displayed_on_mobile"] = f["is_displayed_on_mobile"],
                })),
            };
            Saved("interventions", iv);
            return iv;
        }

        private static string NextDisplayId()
        {
            var settings = S["planning_settings"].All.First();
            var prefix = (string)settings["prefix_intervention_display_id"] ?? "";
            // The setting is the number's least count of digits (the app pads with zeros to it).
            var digits = (int?)settings["minimum_number_intervention_display_id"] ?? 1;
            // The app does not send the id it shows; it numbers it as the count of interventions plus one
            // (InterventionService.GetNextDisplayId), and so does this, skipping a number already taken.
            var next = S["interventions"].All.Count() + 1;
            while (S["interventions"].All.Any(iv => (string)iv["display_id"] == prefix + next.ToString().PadLeft(digits, '0')))
                next++;
            return prefix + next.ToString().PadLeft(digits, '0');
        }

        private static object UpdateIntervention(Req r)
        {
            var iv = S["interventions"].Need(r["id"]);
            var b = Body(r);
            if (b["type"] is JObject type)
                iv["intervention_type"] = type.DeepClone();
            if (Str(b, "status") is { } status)
                iv["intervention_status"] = status;
            if (b.ContainsKey("customer_requests"))
                iv["customer_requests"] = Str(b, "customer_requests") ?? "";
            if (b.ContainsKey("internal_notes"))
                iv["internal_notes"] = Str(b, "internal_notes") ?? "";
            if (b.ContainsKey("deadline"))
                iv["deadline_date"] = Store.Date(V(b, "deadline"));
            return Saved("interventions", iv);
        }

        private static object CreateWithAppointment(Req r, bool start)
        {
            var b = Body(r);
            var iv = CreateIntervention((JObject)b["intervention"], start ? "ongoing" : "planned");
            var a = NewAppointment(iv, (JObject)b["appointment"]);
            if (start && Is(a["status"], "planned"))
                StartAppointment(iv, a, new JObject { ["start_date_time"] = a["planned_start_date_time"], ["repairman_id"] = a["repairman_id"] });
            return Ok;
        }

        /// <summary>NewAppointmentJson: creates a planned appointment, or does nothing when the id exists.</summary>
        private static JObject NewAppointment(JObject iv, JObject b)
        {
            var id = (string)b["appointment_id"];
            if (S["appointments"].Get(id) is { } existing)
                return existing;
            Guard(iv, Is(iv["intervention_status"], "toschedule") || Is(iv["intervention_status"], "planned") || Is(iv["intervention_status"], "ongoing"));
            var a = new JObject
            {
                ["appointment_id"] = id, ["status"] = "planned", ["schedule_type"] = Str(b, "schedule_type") ?? "fixedhour",
                ["starting_point"] = Str(b, "starting_point") ?? "not_specified", ["repairman_id"] = Str(b, "repairman_id"),
                ["planned_start_date_time"] = Store.Date(b["planned_start_date_time"]), ["planned_end_date_time"] = Store.Date(b["planned_end_date_time"]),
                ["intervention_id"] = iv["intervention_id"], ["executed_start_date_time"] = Null, ["executed_end_date_time"] = Null,
                ["last_break_end_date_time"] = Null, ["worked_time"] = Null,
            };
            Saved("appointments", a);
            if (Is(iv["intervention_status"], "toschedule"))
            {
                iv["intervention_status"] = "planned";
                Saved("interventions", iv);
            }
            return a;
        }

        private static object StartAppointment(JObject iv, JObject a, JObject b)
        {
            if (Is(a["status"], "started"))
                return Ok;
            Guard(iv, Is(a["status"], "planned") && !Is(iv["intervention_status"], "cancelled") && !Is(iv["intervention_status"], "paid"));
            a["status"] = "started";
            a["executed_start_date_time"] = Store.Date(b["start_date_time"]) is JValue { Type: JTokenType.String } d ? d : (JToken)NowTs;
            if (Str(b, "repairman_id") is { Length: > 0 } repairman)
                a["repairman_id"] = repairman;
            Saved("appointments", a);
            iv["intervention_status"] = "ongoing";
            return Saved("interventions", iv);
        }

        /// <summary>suspend, resume, end and cancel: {"value": date} moves the appointment to "target".</summary>
        private static object Transition(Req r, string target, string[] from)
        {
            var iv = Iv(r);
            var a = Appt(r);
            if (Is(a["status"], target))
                return Ok;
            Guard(iv, from.Any(s => Is(a["status"], s)));
            var at = Store.ParseDate(Str(r.Body, "value")) ?? DateTime.UtcNow;
            if (Is(a["status"], "started") && target is "onbreak" or "ended")
                AddWorked(a, at);
            if (target == "started")
                a["last_break_end_date_time"] = Store.Ts(at);
            if (target == "ended")
            {
                a["executed_start_date_time"] = a["executed_start_date_time"].Type == JTokenType.Null ? a["planned_start_date_time"] : a["executed_start_date_time"];
                a["executed_end_date_time"] = Store.Ts(at);
            }
            a["status"] = target;
            Saved("appointments", a);
            // After an end or a cancel the intervention follows its remaining appointments, as the app computes it.
            if (target is "cancelled" or "ended" && (Is(iv["intervention_status"], "planned") || Is(iv["intervention_status"], "ongoing")))
            {
                var rest = AppointmentsOf((string)iv["intervention_id"]).Select(x => (string)x["status"]).ToList();
                iv["intervention_status"] = rest.Any(x => x is "started" or "onbreak") ? "ongoing" : rest.Contains("planned") ? "planned" : "toschedule";
                Saved("interventions", iv);
            }
            return Ok;
        }

        /// <summary>Adds the minutes since the last start or resume to worked_time.</summary>
        private static void AddWorked(JObject a, DateTime until)
        {
            var since = Store.ParseDate((string)a["last_break_end_date_time"]) ?? Store.ParseDate((string)a["executed_start_date_time"]);
            if (since == null || until <= since)
                return;
            a["worked_time"] = Math.Round(((double?)a["worked_time"] ?? 0) + (until - since.Value).TotalMinutes, 2);
        }

        private static void EndAppointment(JObject a, JToken at)
        {
            if (!Active.Contains((string)a["status"]))
                return;
            var end = Store.ParseDate((string)at) ?? DateTime.UtcNow;
            if (Is(a["status"], "started"))
                AddWorked(a, end);
            if (a["executed_start_date_time"].Type == JTokenType.Null)
                a["executed_start_date_time"] = a["planned_start_date_time"];
            a["executed_end_date_time"] = Store.Ts(end);
            a["status"] = "ended";
            Saved("appointments", a);
        }

        private static void CancelOpenAppointments(JObject iv)
        {
            foreach (var a in AppointmentsOf((string)iv["intervention_id"]).Where(x => Active.Contains((string)x["status"])))
            {
                a["status"] = "cancelled";
                Saved("appointments", a);
            }
        }

        /// <summary>Sets the intervention status when it is one of "from"; a repeat of the same status is accepted.</summary>
        private static object SetStatus(JObject iv, string status, params string[] from)
        {
            if (Is(iv["intervention_status"], status))
                return Ok;
            Guard(iv, from.Any(s => Is(iv["intervention_status"], s)));
            iv["intervention_status"] = status;
            return Saved("interventions", iv);
        }

        private static object ReplaceAppointment(Req r)
        {
            var iv = Iv(r);
            var current = Appt(r);
            var b = Body(r);
            if (S["appointments"].Get((string)b["appointment_id"]) != null)
                return Ok;
            Guard(iv, Is(current["status"], "planned"));
            current["status"] = "cancelled";
            Saved("appointments", current);
            NewAppointment(iv, b);
            return Ok;
        }

        private static object WaitingForPayment(Req r)
        {
            var iv = Iv(r);
            if (Is(iv["intervention_status"], "waitingforpayment"))
                return Ok;
            Guard(iv, !Is(iv["intervention_status"], "cancelled") && !Is(iv["intervention_status"], "paid"));
            if (r.Body is JObject b && Str(b, "appointment_id") is { } aid)
                EndAppointment(S["appointments"].Need(aid), b["end_date_time"]);
            return SetStatus(iv, "waitingforpayment", "toschedule", "planned", "ongoing", "processed");
        }

        private static object BackPlan(Req r)
        {
            var iv = Iv(r);
            var b = Body(r);
            var next = (JObject)b["new_appointment"];
            if (S["appointments"].Get((string)next["appointment_id"]) != null)
                return Ok;
            Guard(iv, !Is(iv["intervention_status"], "cancelled") && !Is(iv["intervention_status"], "paid"));
            if (b["appointment_ended"] is JObject ended && S["appointments"].Get(Str(ended, "appointment_id")) is { } a)
                EndAppointment(a, ended["end_date_time"]);
            iv["intervention_status"] = "planned";
            Saved("interventions", iv);
            NewAppointment(iv, next);
            return Ok;
        }

        private static object StartToSchedule(Req r)
        {
            var iv = Iv(r);
            var b = Body(r);
            var a = S["appointments"].Get(Str(b, "appointment_id"));
            if (a == null)
            {
                var start = Store.ParseDate(Str(b, "start_date_time")) ?? DateTime.UtcNow;
                var slot = (int?)S["planning_settings"].All.First()["time_slot_in_mins"] ?? 60;
                a = NewAppointment(iv, new JObject
                {
                    ["appointment_id"] = Str(b, "appointment_id"), ["repairman_id"] = Str(b, "repairman_id") ?? (string)r.User["user_id"],
                    ["planned_start_date_time"] = Store.Ts(start), ["planned_end_date_time"] = Store.Ts(start.AddMinutes(Math.Max(slot, 60))),
                    ["schedule_type"] = "fixedhour", ["starting_point"] = "not_specified",
                });
            }
            return StartAppointment(iv, a, b);
        }

        private static object SetCustomField(Req r)
        {
            var iv = Iv(r);
            var fields = iv["custom_fields"] as JArray ?? (JArray)(iv["custom_fields"] = new JArray());
            var field = fields.OfType<JObject>().FirstOrDefault(f => Is(f["internal_name"], r["name"]));
            if (field == null)
            {
                var def = S["custom_fields"].All.FirstOrDefault(f => Is(f["internal_name"], r["name"])) ?? throw new ApiError(422, "Champ personnalisé inconnu.");
                fields.Add(field = new JObject { ["internal_name"] = def["internal_name"], ["name"] = def["name"], ["is_displayed_on_mobile"] = def["is_displayed_on_mobile"] });
            }
            field["value"] = Str(r.Body, "value") ?? "";
            return Saved("interventions", iv);
        }

        public static JObject InterventionConflict(JObject iv)
        {
            var id = (string)iv["intervention_id"];
            JObject W(JToken v) => new() { ["value"] = v?.DeepClone() ?? Null };
            return new JObject
            {
                ["intervention_id"] = id, ["creation_date"] = iv["creation_date"], ["client_id"] = iv["client_id"],
                ["owner_id"] = iv["owner_id"], ["service_delivery_id"] = iv["service_delivery_id"], ["display_id"] = iv["display_id"],
                ["status"] = W(iv["intervention_status"]), ["type"] = iv["intervention_type"], ["priority"] = W(iv["intervention_priority"]),
                ["customer_requests"] = iv["customer_requests"], ["internal_notes"] = iv["internal_notes"], ["custom_fields"] = iv["custom_fields"],
                ["deadline"] = iv["deadline_date"], ["maintenance_contract_id"] = iv["maintenance_contract_id"], ["reopen_date"] = iv["reopen_date"],
                ["appointments"] = new JArray(AppointmentsOf(id).Select(a => new JObject
                {
                    ["id"] = a["appointment_id"], ["repairmanId"] = a["repairman_id"], ["status"] = W(a["status"]),
                    ["schedule-type"] = W(a["schedule_type"]), ["plannedStartDateTime"] = a["planned_start_date_time"],
                    ["plannedEndDateTime"] = a["planned_end_date_time"], ["executedStartDateTime"] = a["executed_start_date_time"],
                    ["executedEndDateTime"] = a["executed_end_date_time"], ["startingPoint"] = W(a["starting_point"]),
                    ["lastBreakEndDateTime"] = a["last_break_end_date_time"], ["workedTime"] = a["worked_time"],
                })),
                ["attachments"] = new JArray(ChildrenOf("intervention_attachments", "intervention_id", id).Select(x => new JObject
                    { ["id"] = x["attachment_id"], ["fileExtension"] = x["file_extension"], ["name"] = x["name"] })),
                ["equipments"] = new JArray(ChildrenOf("intervention_equipments", "intervention_id", id).Select(x => new JObject
                    { ["id"] = x["intervention_equipment_id"], ["equipment_id"] = x["equipment_id"] })),
            };
        }

        // ----- Invoices and reports -----

        /// <summary>What differs between invoices and intervention reports.</summary>
        public sealed record DocKind(string Table, string Key, string Path, string Items, string ItemId, string Attachments, string Prefix);

        public static readonly DocKind Invoice = new("invoices", "invoice_id", "command/v1/invoice", "invoice_items", "invoice_item_id", "invoice_attachments", "F");
        public static readonly DocKind Report = new("intervention_reports", "intervention_report_id", "command/v1/intervention/report",
            "intervention_report_items", "intervention_report_item_id", "intervention_report_attachments", "RI");

        private static string NextNumber(DocKind kind, string numberKey)
        {
            var year = DateTime.UtcNow.Year;
            var n = S[kind.Table].All.Count() + 1;
            while (S[kind.Table].All.Any(d => (string)d[numberKey] == $"{kind.Prefix}-{year}-{n:0000}"))
                n++;
            return $"{kind.Prefix}-{year}-{n:0000}";
        }

        private static object CreateInvoice(Req r)
        {
            var b = Body(r);
            if (S["invoices"].Get((string)b["invoice_id"]) != null)
                return Ok;
            var iv = S["interventions"].Need(Str(b, "intervention_id"));
            if (InvoiceOf((string)iv["intervention_id"]) is { } other)
                throw new ApiError(409, "Une facture existe déjà pour cette intervention.", DocConflict(Invoice, other));
            NewInvoice(b, iv, "");
            return Ok;
        }

        private static JObject NewInvoice(JObject b, JObject iv, string comment)
        {
            var invoice = new JObject
            {
                ["invoice_id"] = b["invoice_id"], ["creation_date"] = Store.Date(b["creation_date"]), ["client_id"] = iv["client_id"],
                ["intervention_id"] = iv["intervention_id"], ["type"] = Str(b, "type") ?? "classic", ["status"] = "inprogress",
                ["invoice_number"] = NextNumber(Invoice, "invoice_number"), ["comment"] = comment, ["payment_method"] = "unpaid",
                ["archive_date"] = Null, ["reopen_date"] = Null,
            };
            Saved("invoices", invoice);
            InvoiceHistory(invoice);
            return invoice;
        }

        private static object CreateReport(Req r)
        {
            var b = Body(r);
            if (S["intervention_reports"].Get((string)b["intervention_report_id"]) != null)
                return Ok;
            var iv = S["interventions"].Need(Str(b, "intervention_id"));
            if (ReportOf((string)iv["intervention_id"]) is { } other)
                throw new ApiError(409, "Un rapport existe déjà pour cette intervention.", DocConflict(Report, other));
            return Saved("intervention_reports", new JObject
            {
                ["intervention_report_id"] = b["intervention_report_id"], ["creation_date"] = Store.Date(b["creation_date"]),
                ["intervention_id"] = iv["intervention_id"], ["intervention_report_number"] = NextNumber(Report, "intervention_report_number"),
                ["comment"] = "", ["is_validated"] = false, ["archive_date"] = Null, ["reopen_date"] = Null,
            });
        }

        /// <summary>Turns the report into an invoice with the given priced items and the report's attachments.</summary>
        private static object Transfer(Req r)
        {
            var report = S["intervention_reports"].Need(r["id"]);
            var b = Body(r);
            if (S["invoices"].Get(Str(b, "invoice_id")) != null)
                return Ok;
            var iv = S["interventions"].Need(Str(b, "intervention_id") ?? (string)report["intervention_id"]);
            if (InvoiceOf((string)iv["intervention_id"]) is { } other)
                throw new ApiError(409, "Une facture existe déjà pour cette intervention.", DocConflict(Invoice, other));
            var invoice = NewInvoice(b, iv, Str(b, "comment") ?? "");
            var id = (string)invoice["invoice_id"];
            foreach (var item in (b["items"] as JArray ?? new JArray()).OfType<JObject>())
                SaveItem(Invoice, id, (string)item["invoice_item_id"], item);
            foreach (var att in (b["attachments"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var attId = (string)att["id"];
                if (string.IsNullOrEmpty(Str(att, "content")) && S.Files.TryGetValue(attId, out var content))
                    att["content"] = content;
                SaveAttachment("invoice_attachments", att, attId, new JObject { ["invoice_id"] = id });
            }
            S.MetaOf((string)report["intervention_report_id"])["transferred_to"] = invoice["invoice_number"];
            return Saved("intervention_reports", report);
        }

        private static object Generate(DocKind kind, string id)
        {
            var doc = S[kind.Table].Need(id);
            S.MetaOf(id)["generated_at"] = NowTs;
            return Saved(kind.Table, doc);
        }

        /// <summary>Company or client validation; either validates a report, and leaves an invoice to send as the app does.</summary>
        private static object Validate(DocKind kind, string id, string who, JObject b)
        {
            var doc = S[kind.Table].Need(id);
            var meta = S.MetaOf(id);
            var by = Str(b, "signed_by") ?? (S["users"].Get(Str(b, "by")) is { } u ? $"{u["firstname"]} {u["lastname"]}" : Str(b, "by"));
            meta[who + "_validation"] = new JObject { ["at"] = Store.Date(b["at"]), ["by"] = by };
            if (Str(b, "signature_content_file") is { Length: > 0 } signature)
                S.Files["signature:" + id] = signature;
            if (kind == Report)
                doc["is_validated"] = true;
            else
                doc["status"] = "tosend";
            Saved(kind.Table, doc);
            if (kind == Invoice)
                InvoiceHistory(doc);
            return Ok;
        }

        /// <summary>Item upsert from the write form (nested "type") into the read form (flat "item_type").</summary>
        private static object SaveItem(DocKind kind, string docId, string itemId, JObject b)
        {
            var doc = S[kind.Table].Need(docId);
            var item = S[kind.Items].Get(itemId) ?? new JObject
            {
                [kind.ItemId] = itemId, [kind.Key] = doc[kind.Key], ["creator"] = Null, ["modifier"] = Null, ["validator"] = Null,
            };
            if (b["type"] is JObject type)
            {
                item["item_type"] = type["item_type"];
                item["item_type_assoc_id"] = string.IsNullOrEmpty((string)type["item_type_assoc_id"]) ? Null : type["item_type_assoc_id"];
            }
            Copy(item, b, "line_number", "designation", "quantity", "creator", "modifier");
            if (kind == Invoice)
                Copy(item, b, "unit_price", "tax_rate");
            else
                item["date"] = Store.Date(b["date"] ?? item["date"]);
            if (b["validator"] is JObject validator)
                item["validator"] = Validator(validator);
            Saved(kind.Items, item);
            if (kind == Invoice)
                InvoiceHistory(doc);
            return Ok;
        }

        private static JObject Validator(JObject v) => new() { ["at"] = Store.Date(v["at"]), ["by"] = v["by"], ["firstname"] = v["firstname"], ["lastname"] = v["lastname"] };

        private static object ReorderItems(DocKind kind, Req r)
        {
            foreach (var entry in (r.Body as JArray ?? throw new ApiError(400, "Une liste est attendue.")).OfType<JObject>())
                if (S[kind.Items].Get((string)entry[kind.ItemId]) is { } item)
                {
                    item["line_number"] = entry["line_number"];
                    Saved(kind.Items, item);
                }
            return Ok;
        }

        private static object ValidateItems(DocKind kind, Req r)
        {
            var b = Body(r);
            var validator = Validator(b["validator"] as JObject ?? throw new ApiError(400, "Validateur manquant."));
            foreach (var id in (b["items"] as JArray ?? new JArray()).Select(t => (string)t))
                if (S[kind.Items].Get(id) is { } item)
                {
                    item["validator"] = validator.DeepClone();
                    Saved(kind.Items, item);
                }
            return Ok;
        }

        /// <summary>The 409 payload of invoices and reports: the stored document, its attachments and items.</summary>
        private static JObject DocConflict(DocKind kind, JObject doc)
        {
            var id = (string)doc[kind.Key];
            var c = (JObject)doc.DeepClone();
            c["attachments"] = new JArray(ChildrenOf(kind.Attachments, kind.Key, id).Select(a => new JObject
            {
                ["id"] = a["attachment_id"], ["fileExtension"] = a["file_extension"], ["name"] = a["name"],
                ["displayType"] = a["display_type"], ["isAddedInAppendix"] = a["is_added_in_appendix"],
            }));
            c["items"] = new JArray(ChildrenOf(kind.Items, kind.Key, id).Select(i =>
            {
                var x = (JObject)i.DeepClone();
                x.Remove(kind.Key);
                x["type"] = new JObject { ["item_type"] = x["item_type"], ["item_type_assoc_id"] = x["item_type_assoc_id"] };
                x.Remove("item_type");
                x.Remove("item_type_assoc_id");
                return x;
            }));
            return c;
        }

        /// <summary>Totals of invoice items: comments carry no amount, discounts subtract.</summary>
        public static (double Net, SortedDictionary<double, double> Vat, double Gross) Totals(IEnumerable<JObject> items)
        {
            double net = 0;
            var vat = new SortedDictionary<double, double>();
            foreach (var i in items.Where(i => !Is(i["item_type"], "comment")))
            {
                var line = Amount(i);
                if (Is(i["item_type"], "discount"))
                    line = -Math.Abs(line);
                var rate = (double?)i["tax_rate"] ?? 0;
                net += line;
                vat[rate] = (vat.TryGetValue(rate, out var v) ? v : 0) + line * rate / 100;
            }
            return (Math.Round(net, 2), vat, Math.Round(net + vat.Values.Sum(), 2));
        }

        /// <summary>Quantity times unit price; a labour quantity is minutes at an hourly price.</summary>
        public static double Amount(JObject i) =>
            ((double?)i["quantity"] ?? 0) / (Is(i["item_type"], "labor_price") ? 60 : 1) * ((double?)i["unit_price"] ?? 0);

        // ----- Customer history follows interventions and invoices -----

        private static void InterventionHistory(JObject iv)
        {
            var id = (string)iv["intervention_id"];
            var appointments = AppointmentsOf(id);
            var repairman = S["users"].Get(appointments.Select(a => (string)a["repairman_id"]).LastOrDefault(x => x != null) ?? (string)iv["owner_id"]);
            S["customers_history"].Put(new JObject
            {
                ["client_history_item_id"] = id, ["client_id"] = iv["client_id"],
                ["date"] = appointments.Select(a => a["executed_start_date_time"] ?? a["planned_start_date_time"]).LastOrDefault(d => d?.Type == JTokenType.String) ?? iv["creation_date"],
                ["type"] = "intervention", ["title"] = iv["intervention_type"]?["name"] ?? "Intervention",
                ["repairman_name"] = repairman == null ? "" : $"{repairman["firstname"]} {repairman["lastname"]}",
                ["display_id"] = iv["display_id"], ["status"] = iv["intervention_status"], ["description"] = iv["customer_requests"],
                ["id"] = id, ["link_id"] = Null, ["client_link_id"] = Null, ["client_link_details"] = Null, ["invoice_id"] = Null,
                ["intervention_report_id"] = ReportOf(id)?["intervention_report_id"] ?? Null,
                ["elapsed_time"] = appointments.Sum(a => (double?)a["worked_time"] ?? 0), ["amount"] = Null, ["reopen_date"] = iv["reopen_date"],
            });
        }

        private static void InvoiceHistory(JObject invoice)
        {
            var id = (string)invoice["invoice_id"];
            S["customers_history"].Put(new JObject
            {
                ["client_history_item_id"] = id, ["client_id"] = invoice["client_id"], ["date"] = invoice["creation_date"], ["type"] = "invoice",
                ["title"] = "Facture " + invoice["invoice_number"], ["repairman_name"] = "", ["display_id"] = invoice["invoice_number"],
                ["status"] = invoice["status"], ["description"] = invoice["comment"], ["id"] = id, ["link_id"] = invoice["intervention_id"],
                ["client_link_id"] = Null, ["client_link_details"] = Null, ["invoice_id"] = id, ["intervention_report_id"] = Null,
                ["elapsed_time"] = Null, ["amount"] = Totals(ChildrenOf("invoice_items", "invoice_id", id)).Gross, ["reopen_date"] = invoice["reopen_date"],
            });
        }
    }
}

// Stand-in for the back-office's document printing: PDFsharp renders the stored invoice or intervention report.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Velvivio.Server
{
    public static class Pdf
    {
        private const string Family = "Velvivio";
        private static readonly CultureInfo Fr = CultureInfo.GetCultureInfo("fr-FR");

        public static void Init() => GlobalFontSettings.FontResolver = new FontResolver();

        /// <summary>DejaVu Sans from Debian's fonts when installed, otherwise the fonts PDFsharp ships.</summary>
        private sealed class FontResolver : IFontResolver
        {
            private static readonly string[] Dirs = { "/usr/share/fonts/truetype/dejavu", "/usr/share/fonts/dejavu", "/usr/local/share/fonts" };

            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic) => new(isBold ? "bold" : "regular");

            public byte[] GetFont(string faceName)
            {
                var file = faceName == "bold" ? "DejaVuSans-Bold.ttf" : "DejaVuSans.ttf";
                var path = Dirs.Select(d => Path.Combine(d, file)).FirstOrDefault(File.Exists);
                if (path != null)
                    return File.ReadAllBytes(path);
                return faceName == "bold" ? PdfSharp.WPFonts.FontDataHelper.SegoeWPBold : PdfSharp.WPFonts.FontDataHelper.SegoeWP;
            }
        }

        /// <summary>A top-down writer on A4 pages that starts a new page when the current one is full.</summary>
        private sealed class Writer
        {
            public const double Left = 40, Right = 555;
            private readonly PdfDocument _doc = new();
            private XGraphics _g;
            public readonly XFont Regular = new(Family, 9), Bold = new(Family, 9, XFontStyleEx.Bold), Title = new(Family, 15, XFontStyleEx.Bold);
            public double Y;

            public Writer(string title)
            {
                _doc.Info.Title = title;
                NewPage();
            }

            private void NewPage()
            {
                _g?.Dispose();
                _g = XGraphics.FromPdfPage(_doc.AddPage());
                Y = 40;
            }

            public void Text(double x, double y, string s, XFont font = null, double width = 0, bool right = false)
            {
                font ??= Regular;
                s ??= "";
                if (width > 0)
                    while (s.Length > 1 && _g.MeasureString(s, font).Width > width)
                        s = s[..^2] + "…";
                if (right)
                    x -= _g.MeasureString(s, font).Width;
                _g.DrawString(s, font, XBrushes.Black, x, y + font.Size);
            }

            /// <summary>Writes a line of text and moves down.</summary>
            public void Line(string s, XFont font = null, double x = Left)
            {
                Room((font ?? Regular).Size + 5);
                Text(x, Y, s, font);
                Y += (font ?? Regular).Size + 5;
            }

            /// <summary>One table row: (x, width, text, right-aligned) cells.</summary>
            public void Row(XFont font, params (double X, double W, string Text, bool Right)[] cells)
            {
                Room(16);
                foreach (var c in cells)
                    Text(c.Right ? c.X + c.W : c.X, Y, c.Text, font, c.W, c.Right);
                Y += 14;
            }

            public void Rule()
            {
                Room(8);
                _g.DrawLine(XPens.Gray, Left, Y + 2, Right, Y + 2);
                Y += 6;
            }

            public void Gap(double h = 10) => Y += h;

            public void Image(byte[] bytes, double width)
            {
                try
                {
                    using var image = XImage.FromStream(new MemoryStream(bytes));
                    var height = width * image.PixelHeight / Math.Max(1, image.PixelWidth);
                    Room(height + 4);
                    _g.DrawImage(image, Left, Y, width, height);
                    Y += height + 4;
                }
                catch (Exception)
                {
                    Line("(signature jointe, format non affichable)");
                }
            }

            private void Room(double h)
            {
                if (Y + h > 800)
                    NewPage();
            }

            public IResult Result(string fileName)
            {
                _g.Dispose();
                using var stream = new MemoryStream();
                _doc.Save(stream);
                return Results.File(stream.ToArray(), "application/pdf", fileName);
            }
        }

        private static string Money(double value) => value.ToString("N2", Fr) + " " + Currency();

        private static string Currency() => (string)Api.S["general_settings"].All.First()["currency_type"] switch
        {
            "dollar" => "$", "cfp_franc" => "XPF", "swiss_franc" => "CHF", "pound_sterling" => "£", _ => "€",
        };

        private static string Day(JToken date) => Store.ParseDate((string)date)?.ToLocalTime().ToString("dd/MM/yyyy", Fr) ?? "";
        private static string When(JToken date) => Store.ParseDate((string)date)?.ToLocalTime().ToString("dd/MM/yyyy HH:mm", Fr) ?? "";
        private static double Num(JToken t) => (double?)t ?? 0;
        private static string Duration(double minutes) => $"{(int)minutes / 60} h {(int)minutes % 60:00}";
        /// <summary>A line's quantity: labour is kept in minutes and shown as hours and minutes.</summary>
        private static string Quantity(JObject i) => (string)i["item_type"] == "labor_price" ? Duration(Num(i["quantity"])) : Num(i["quantity"]).ToString("0.##", Fr);

        /// <summary>Company header on the left, document title and number on the right, then the customer.</summary>
        private static Writer Header(string title, string number, JToken date, JObject intervention, string clientId)
        {
            var w = new Writer($"{title} {number}");
            var company = Api.S["general_settings"].All.First();
            w.Text(Writer.Right, w.Y, title, w.Title, right: true);
            w.Text(Writer.Right, w.Y + 20, $"N° {number}", w.Bold, right: true);
            w.Text(Writer.Right, w.Y + 33, $"du {Day(date)}", right: true);
            w.Line((string)company["company_name"], w.Title);
            w.Line((string)company["address"]);
            w.Line($"{company["zipcode"]} {company["city"]}");
            w.Line($"Tél. {company["phone_number"]}  ·  {company["email"]}");
            w.Gap();

            var customer = Api.S["customers"].Get(clientId ?? (string)intervention?["client_id"]);
            if (customer != null)
            {
                var address = customer["billing_address"] as JObject ?? customer["intervention_address"] as JObject ?? new JObject();
                const double x = 330;
                w.Line("Client", w.Bold, x);
                if (!string.IsNullOrEmpty((string)customer["company_name"]))
                    w.Line((string)customer["company_name"], w.Regular, x);
                w.Line($"{Civility((string)customer["civility"])} {customer["firstname"]} {customer["lastname"]}".Trim(), w.Regular, x);
                w.Line((string)address["address"], w.Regular, x);
                w.Line($"{address["zipcode"]} {address["city"]}", w.Regular, x);
            }
            if (intervention != null)
            {
                w.Gap();
                w.Line($"Intervention {intervention["display_id"]} : {intervention["intervention_type"]?["name"]}", w.Bold);
                if (!string.IsNullOrWhiteSpace((string)intervention["customer_requests"]))
                    w.Line("Demande : " + intervention["customer_requests"]);
            }
            w.Gap();
            return w;
        }

        /// <summary>French wording of the app's status, payment and item codes.</summary>
        private static string Label(JToken code) => (string)code switch
        {
            "tocharge" => "à facturer", "inprogress" => "en cours", "tosend" => "à envoyer", "waitingforpayment" => "en attente de paiement",
            "paid" => "payée", "archived" => "archivée", "check" => "chèque", "cash" => "espèces", "credit_card" => "carte bancaire",
            "transfer" => "virement", "unpaid" => "non réglée", "planned" => "planifié", "started" => "en cours", "onbreak" => "en pause",
            "ended" => "terminé", "cancelled" => "annulé", "labor_price" => "Main d'œuvre", "part" => "Pièce", "travel_package" => "Déplacement",
            "service_delivery" => "Prestation", "comment" => "Commentaire", _ => (string)code,
        };

        private static string Civility(string c) => c switch { "mr" => "M.", "mrs" => "Mme", "miss" => "Mlle", "mrandmrs" => "M. et Mme", _ => "" };

        /// <summary>Validations, signature image and generation date recorded by the commands.</summary>
        private static void Footer(Writer w, string id)
        {
            var meta = Api.S.MetaOf(id);
            w.Gap();
            foreach (var (key, label) in new[] { ("company_validation", "Validé par l'entreprise"), ("client_validation", "Signé par le client") })
                if (meta[key] is JObject v)
                    w.Line($"{label} : {v["by"]}, le {When(v["at"])}", w.Bold);
            if (Api.S.Files.TryGetValue("signature:" + id, out var signature))
            {
                try
                {
                    w.Image(Convert.FromBase64String(signature), 160);
                }
                catch (FormatException)
                {
                    w.Line("(signature illisible)");
                }
            }
            if (meta["transferred_to"] != null)
                w.Line($"Transféré en facture {meta["transferred_to"]}.");
            w.Gap();
            w.Line($"Document imprimé le {DateTime.Now.ToString("dd/MM/yyyy HH:mm", Fr)}" +
                (meta["generated_at"] != null ? $", généré le {When(meta["generated_at"])}." : "."));
        }

        public static IResult Invoice(JObject invoice)
        {
            var id = (string)invoice["invoice_id"];
            var intervention = Api.S["interventions"].Get((string)invoice["intervention_id"]);
            var title = (string)invoice["type"] == "proforma" ? "FACTURE PROFORMA" : "FACTURE";
            var w = Header(title, (string)invoice["invoice_number"], invoice["creation_date"], intervention, (string)invoice["client_id"]);
            var items = Api.ChildrenOf("invoice_items", "invoice_id", id);

            w.Row(w.Bold, (Writer.Left, 250, "Désignation", false), (295, 50, "Qté", true), (350, 70, "PU HT", true), (425, 45, "TVA", true), (475, 80, "Total HT", true));
            w.Rule();
            foreach (var i in items)
            {
                if ((string)i["item_type"] == "comment")
                {
                    w.Row(w.Regular, (Writer.Left, 515, (string)i["designation"], false));
                    continue;
                }
                var line = Api.Amount(i) * ((string)i["item_type"] == "discount" ? -1 : 1);
                w.Row(w.Regular, (Writer.Left, 250, (string)i["designation"], false), (295, 50, Quantity(i), true),
                    (350, 70, Money(Num(i["unit_price"])), true), (425, 45, Num(i["tax_rate"]).ToString("0.##", Fr) + " %", true), (475, 80, Money(line), true));
            }
            w.Rule();
            var (net, vat, gross) = Api.Totals(items);
            w.Row(w.Bold, (350, 120, "Total HT", false), (475, 80, Money(net), true));
            foreach (var (rate, amount) in vat)
                w.Row(w.Regular, (350, 120, $"TVA {rate.ToString("0.##", Fr)} %", false), (475, 80, Money(amount), true));
            w.Row(w.Bold, (350, 120, "Total TTC", false), (475, 80, Money(gross), true));
            w.Gap();
            w.Line($"Statut : {Label(invoice["status"])}  ·  Règlement : {Label(invoice["payment_method"])}");
            if (!string.IsNullOrWhiteSpace((string)invoice["comment"]))
                w.Line("Commentaire : " + invoice["comment"]);
            Footer(w, id);
            return w.Result($"{invoice["invoice_number"]}.pdf");
        }

        public static IResult Report(JObject report)
        {
            var id = (string)report["intervention_report_id"];
            var intervention = Api.S["interventions"].Get((string)report["intervention_id"]);
            var w = Header("RAPPORT D'INTERVENTION", (string)report["intervention_report_number"], report["creation_date"], intervention, null);

            w.Line("Rendez-vous", w.Bold);
            foreach (var a in Api.AppointmentsOf((string)report["intervention_id"]))
            {
                var user = Api.S["users"].Get((string)a["repairman_id"]);
                var worked = (double?)a["worked_time"] is { } minutes ? Duration(minutes) : "";
                w.Row(w.Regular, (Writer.Left, 150, When(a["executed_start_date_time"] ?? a["planned_start_date_time"]), false),
                    (195, 170, user == null ? "" : $"{user["firstname"]} {user["lastname"]}", false), (370, 100, Label(a["status"]), false), (475, 80, worked, true));
            }
            w.Gap();
            w.Row(w.Bold, (Writer.Left, 70, "Date", false), (115, 90, "Type", false), (210, 280, "Désignation", false), (495, 60, "Qté", true));
            w.Rule();
            foreach (var i in Api.ChildrenOf("intervention_report_items", "intervention_report_id", id))
                w.Row(w.Regular, (Writer.Left, 70, Day(i["date"]), false), (115, 90, Label(i["item_type"]), false),
                    (210, 280, (string)i["designation"], false), (495, 60, (string)i["item_type"] == "comment" ? "" : Quantity(i), true));
            w.Rule();
            if (!string.IsNullOrWhiteSpace((string)report["comment"]))
                w.Line("Commentaire : " + report["comment"]);
            w.Line((bool?)report["is_validated"] == true ? "Rapport validé." : "Rapport non validé.");
            Footer(w, id);
            return w.Result($"{report["intervention_report_number"]}.pdf");
        }
    }
}

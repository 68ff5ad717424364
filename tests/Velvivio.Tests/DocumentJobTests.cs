using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UglyToad.PdfPig;
using Xunit;

namespace Velvivio.Tests
{
    /// <summary>
    /// Through the app on the host: the intervention details popup (requests, notes,
    /// attachments, equipment, custom fields), the thumbnail's quick actions, then a report written,
    /// signed and printed, transferred to an invoice that is discounted, printed, mailed and paid.
    /// </summary>
    public class DocumentJobTests
    {
        /// <summary>INT-1003, in progress, ended so that a report or invoice can follow.</summary>
        private const string EndInterventionInProgress = HostSession.LogIn
            + "item tabs 3\nitem ScheduledTasksList 1\nanswer Action end of intervention\nanswer Yes\n";

        /// <summary>A small PNG the phone's camera or picker hands over.</summary>
        private static string Photo()
        {
            var photo = Path.Combine(TestApp.NewFolder(), "photo.png");
            File.WriteAllBytes(photo, Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAABgAAAAYCAIAAABvFaqvAAAALElEQVR42mM4oaGBhv5jAGLUMIwaREeDyNOGqWbUIHoaNJqyR/PaqEF0MQgAfiCX3WEgMsYAAAAASUVORK5CYII="));
            return photo;
        }

        /// <summary>The words of the PDF the server prints for INT-1003's "report" or "invoice".</summary>
        private static string ServerPdf(ServerProcess server, string document)
        {
            using var http = server.SignedIn("lmartin", "Martin-2026");
            var doc = JObject.Parse(http.GetStringAsync("query/api/v6/mobile/intervention/10000000-0000-4000-8000-000000000003/" + document).Result)["data"];
            var print = document == "report" ? "intervention/report/print/" + doc["intervention_report_id"] : "invoice/print/" + doc["invoice_id"];
            using var pdf = PdfDocument.Open(http.GetByteArrayAsync("query/api/v1/" + print).Result);
            return string.Join(" ", pdf.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
        }

        /// <summary>Customer requests, internal notes and a custom field are saved and a later session reads them back; an over-long text is refused.</summary>
        [Fact]
        public void DetailsEditsAreKept()
        {
            using var server = new ServerProcess();
            var edit = HostSession.Run(HostSession.LogIn
                + "tap Details\ntap Edit\ntype RichEditor " + new string('a', 4100) + "\ntap Save\nanswer Ok\n"
                + "type RichEditor Chaudière bruyante au démarrage.\ntap Save\n"
                + "item tabs 2\ntap Edit\ntype RichEditor Code portail 1234\ntap Save\n"
                + "item tabs 5\nitem CustomFieldsListView 1\nanswer Action update custom field value\nanswer 4589B\nquit\n", server);

            Assert.Contains("Customer requests exceed maximum lenght", edit);
            Assert.Contains("[snackbar] Changes saved", edit);

            var later = HostSession.Run(HostSession.LogIn + "tap Details\nitem tabs 2\nitem tabs 5\nquit\n", server);

            Assert.Contains("RichEditor \"Chaudière bruyante au démarrage.\"", later);
            Assert.Contains("RichEditor \"Code portail 1234\"", later);
            Assert.Contains("1. Code d'accès | 4589B", later);
        }

        /// <summary>Road route and call from the thumbnail; a file attached and opened; equipment unlinked and linked again; a server-side attachment downloaded and opened.</summary>
        [Fact]
        public void QuickActionsAttachmentsAndEquipment()
        {
            var photo = Photo();
            var screen = HostSession.Run(HostSession.LogIn
                + "tap Road route\nanswer No\ntap Call customer\nanswer Action nothing\ntap Call customer\nanswer 1\n"
                + "tap Details\nitem tabs 4\npick " + photo + "\ntap Add file\nanswer Action from file explorer\ntype Entry#1 Plaque chaudière\ntap Ok\n"
                + "item AttachmentsListView 1\nanswer Action show attachment\n"
                + "item tabs 3\nitem ListView#1 1\nanswer Action unlink equipment\nanswer Yes\nshow\n"
                + "tap Link equipment\nitem ListView#1 1\n"
                + "back\nitem tabs 3\ntap Details\nitem tabs 4\nitem AttachmentsListView 1\nanswer Action show attachment\nquit\n");

            Assert.Contains("[map] 12 rue des Lilas, 69003 Lyon", screen);
            Assert.Contains("[dial] 04 78 60 12 34", screen);
            Assert.DoesNotContain("Unknown phone number", screen);
            Assert.Contains("[open] Plaque chaudière:", screen);
            Assert.Contains("== InterventionDetailEquipmentsPopup \"Equipments \" ==", screen);
            Assert.EndsWith("Equipment reference : F 25 - 0020183", screen.Substring(0, screen.IndexOf("> back", StringComparison.Ordinal)).TrimEnd());
            Assert.Contains("[open] Photo unité extérieure: ", screen);
            Assert.Contains("/24000000-0000-4000-8000-000000000001.png (101 bytes)", screen);
        }

        /// <summary>The report gets its default lines, a part (a zero quantity refused), a comment (then edited and moved first) and an attachment; a blank signature is refused, the client signs and its PDF is shown.</summary>
        [Fact]
        public void ReportIsWrittenSignedAndShown()
        {
            var photo = Photo();
            var screen = HostSession.Run(EndInterventionInProgress
                + "answer Action create intervention report\n"
                + "tap Actions\ntap Add item\nanswer Action comment\ntype Editor Circulateur remplacé.\ntap Validate\n"
                + "tap Add item\nanswer Action part\ntype SearchField lectrode\ntap Search\nitem PartsFoundListView 1\ntype Entry#2 0\ntap Validate\ntype Entry#2 2\ntap Validate\n"
                + "item InterventionReportList 3\nanswer Action update comment\ntype Editor Circulateur Grundfos remplacé.\ntap Validate\n"
                + "tap Reorder items\ndrag ItemsList 3 1\ntap Save\n"
                + "item tabs 2\npick " + photo + "\ntap Pick file\nanswer Action from photo gallery\ntype Entry#1 Circulateur neuf\ntap Ok\nback\n"
                + "item tabs 1\ntap Validate\nanswer Action validation by client\n"
                + "tap ValidateButton\nanswer Yes\ntype PadView Hugo Bernard\ntap ValidateButton\nanswer Yes\nquit\n");

            Assert.Contains("1. Déplacement zone 1 (0 à 10 km)", screen);
            Assert.Contains("3. Circulateur remplacé. | [Details]", screen);
            Assert.Contains("[snackbar] Complete all form", screen);
            Assert.Contains("4. Électrode d'allumage | ", screen);
            Assert.Contains("3. Circulateur Grundfos remplacé. | [Details]", screen);
            Assert.Contains("1. Circulateur Grundfos remplacé. | [Details]", screen.Substring(screen.LastIndexOf("> tap Save", StringComparison.Ordinal)));
            Assert.Contains("1. Circulateur neuf", screen);
            Assert.Contains("[snackbar] Missing signature", screen);
            Assert.Contains("SignaturePadView PadView signed", screen);
            Assert.Contains("== InterventionReportPdfView \"Intervention report\" ==", screen);
            Assert.Contains("RadPdfViewer PdfViewer PDF, 1 page(s)", screen);
        }

        /// <summary>The report validated by the repairman becomes an invoice, which the thumbnail's left button opens again; a discount beyond the total is refused, a smaller one kept; a picture attached; validated, kept validated through a sync, printed, shared and mailed, then paid by check, which the thumbnail shows and the server's PDFs print.</summary>
        [Fact]
        public void ReportBecomesAPaidInvoice()
        {
            var photo = Photo();
            using var server = new ServerProcess();
            var screen = HostSession.Run(EndInterventionInProgress
                + "answer Action create intervention report\ntap Actions\ntap Validate\nanswer Action validation by repairman\nback\n"
                + "item tabs 4\nitem ScheduledTasksList 1\nanswer Action transfer to invoice\nanswer Yes\n"
                + "back\nitem tabs 4\ntap Intervention waiting for payment\n"
                + "tap Actions\ntap Add item\nanswer Action discount\ntype Entry#1 Remise fidélité\ntype Entry#2 5000\ntap Validate\n"
                + "type Entry#2 20\ntap Validate\n"
                + "item tabs 2\npick " + photo + "\ntap Take picture\ntype Entry#1 Compteur\ntap Ok\nback\n"
                + "item tabs 1\ntap Validate\nanswer Action validation by repairman\n"
                + "back\ntap menu\nitem MenuListView 6\nitem SettingsListView 9\nanswer Action update only\ntap menu\nitem MenuListView 1\n"
                + "item tabs 4\nitem ScheduledTasksList 1\nanswer Action nothing\nitem ScheduledTasksList 1\nanswer Action show invoice\n"
                + "tap Share\ntap Send mail\nanswer No\ntap Print\nanswer Yes\nanswer Action validate invoice with check\n"
                + "back\nitem tabs 4\ntap Intervention paid\nquit\n", server);

            Assert.Contains("[Intervention waiting for payment]", screen);
            Assert.Contains("[snackbar] Total amount cannot be negative", screen);
            Assert.Contains("3. Remise fidélité | -20 € | [Details]", screen);
            Assert.Contains("1. Compteur", screen);
            Assert.Contains("== InvoicePdfView \"Invoice\" ==", screen);
            Assert.Contains("[share] FA_BER_", screen);
            Assert.Contains("[mail] hugo.bernard@exemple.fr", screen);
            Assert.Contains("[print] ", screen);
            Assert.DoesNotContain("Feature not yet implemented", screen);
            Assert.Contains("Invoice paid with check", screen);

            // The labour line's minutes are printed as the app shows them, and priced by the hour.
            var labour = Regex.Match(screen, @"Main d'œuvre technicien \|[^|]*\| (\d+) h (\d\d)");
            var report = ServerPdf(server, "report");
            Assert.Contains($"Main d'œuvre technicien {int.Parse(labour.Groups[1].Value)} h {labour.Groups[2].Value}", report);
            Assert.Contains("Rapport validé.", report);
            var invoice = ServerPdf(server, "invoice");
            var total = double.Parse(Regex.Matches(screen, "incl tax :\"\\s+Label Label#2 \"[^\"]* ([\\d.]+) €\"").Last().Groups[1].Value, CultureInfo.InvariantCulture);
            Assert.InRange(double.Parse(Regex.Match(invoice, @"Total TTC ([\d,]+) €").Groups[1].Value, CultureInfo.GetCultureInfo("fr-FR")), total - 0.01, total + 0.01);
            Assert.Contains("Statut : payée", invoice);
        }
    }
}

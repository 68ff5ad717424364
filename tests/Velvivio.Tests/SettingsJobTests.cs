/*
 * Drives the app through scripted host sessions that start with the shared log-in lines, then
 * asserts on the text the host prints for each screen. A session gets a fresh server and data
 * folder unless the test passes its own ServerProcess, to keep state across runs or load a changed
 * data file, or its own folder, to inspect files afterwards. PartSearchTests instead calls the
 * part service in the in-process app.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Velvivio.Tests
{
    /// <summary>
    /// Catalogues, line-item pickers, the map, and the settings and support items, each
    /// done on the host stand-in as the technician would.
    /// </summary>
    public class SettingsJobTests
    {
        /// <summary>
        /// Opens the side menu and its sixth item, the settings list that later "item
        /// SettingsListView n" lines pick from.
        /// </summary>
        private const string Settings = "tap menu\nitem MenuListView 6\n";
        /// <summary>
        /// Opens the third tab's first scheduled task, creates its report and starts adding a line;
        /// each script then answers which kind of line to add.
        /// </summary>
        private const string Report = "item tabs 3\nitem ScheduledTasksList 1\nanswer Action create intervention report\ntap Actions\ntap Add item\n";

        [Fact]
        public void TechnicianBrowsesTheCatalogueOpensAPartCardAndSearchesParts()
        {
            // Opens the first tree node and then its third entry, a part card, goes back, and
            // searches for "e"; four matches are expected.
            var screen = HostSession.Run(HostSession.LogIn + "tap menu\nitem MenuListView 4\nitem RadTreeView#1 1\nitem RadTreeView#1 3\nback\ntype SearchField e\ntap Search\nquit\n");

            Assert.Contains("3. Vase d'expansion 8 L", screen);
            Assert.Contains("== PartCardView \"Vase d'expansion 8 L\"", screen);
            Assert.Contains("\"1 photo\"", screen);
            Assert.Contains("Number of results: 4", screen);
        }

        [Fact]
        public void TechnicianPicksAPartALabourPriceAndATravelPackageForReportLines()
        {
            var screen = HostSession.Run(HostSession.LogIn + Report + "answer Action part\ntype SearchField joint\ntap Search\nitem PartsFoundListView 1\nback\nback\ntap Add item\nanswer Action labor price\nshow\nitem LaborPricesListView 2\n"
                + "tap 01 h 00\ntype Entry#2 2\ntap Ok\ntap Validate\n"
                + "tap Add item\nanswer Action travel package\nitem TravelPackagesListView 3\ntype Entry#2 1,5\ntap Validate\nitem InterventionReportList 2\nanswer Action update travel package\nquit\n");

            Assert.Contains("Entry Entry#1 \"Joint de brûleur\"", screen);
            Assert.Contains("2. Main d'œuvre urgence (soir et week-end) | 85.00", screen);
            Assert.Contains("Entry Entry#1 \"Main d'œuvre urgence (soir et week-end)\"", screen);
            // Only text printed after the last Validate counts, so an earlier screen showing "02 h
            // 00" cannot satisfy this check.
            Assert.Contains(" | 02 h 00 | [Details]", screen.Substring(screen.LastIndexOf("> tap Validate")));
            // A decimal comma is read as a decimal point, not as a thousands separator.
            Assert.Contains("Entry Entry#2 \"1.5\"", screen.Substring(screen.LastIndexOf("> answer Action update travel package")));
        }

        [Fact]
        public void MapShowsTheInterventionsAndAPinOpensItsDetails()
        {
            // A location is set before the map toolbar item is tapped; the second pin's callout
            // then leads to that intervention's details.
            var screen = HostSession.Run(HostSession.LogIn + "locate 45.76,4.85\ntap ToolbarItem#2\nitem InterventionsMap 2\ntap callout\nquit\n");

            Assert.Contains("MapView InterventionsMap 4 pins", screen);
            Assert.Contains("Girard Antoine et Sophie — 69130 Écully [callout]", screen);
            Assert.Contains("RichEditorCustomerRequests \"Plus d'eau chaude depuis hier soir.\"", screen);
        }

        [Fact]
        public void SynchroniseUpdatesThenResetsTheCache()
        {
            var screen = HostSession.Run(HostSession.LogIn + Settings + "item SettingsListView 9\nanswer Action nothing\nitem SettingsListView 9\nanswer Action update only\nitem SettingsListView 9\nanswer Action reset\ntap menu\nitem MenuListView 4\nquit\n");

            // Split gives one more piece than there are matches, hence the minus one. Across the
            // three sync choices, progress is expected to show twice in all.
            Assert.Equal(2, screen.Split("[spinner] Synchronization progress").Length - 1);
            Assert.DoesNotContain("Update cache failed", screen);
            Assert.DoesNotContain("Feature not yet implemented", screen);
            Assert.Contains("RadTreeView RadTreeView#1 (2 items)", screen);
        }

        [Fact]
        public void CheckForUpdatesOffersAnOptionalUpdateAndOpensTheStore()
        {
            // The example data is copied with a mobile_version above the app's 1.0.0 build, so the
            // server offers an update. The copy goes in a fresh folder, which leaves the example
            // file unchanged.
            var data = JObject.Parse(File.ReadAllText(Path.Combine(TestApp.Root, "stubs/Velvivio.Server/data/example.json")));
            data["mobile_version"] = "1.0.1";
            var file = Path.Combine(TestApp.NewFolder(), "newer.json");
            File.WriteAllText(file, data.ToString());
            using var server = new ServerProcess(file);

            var screen = HostSession.Run(HostSession.LogIn + Settings + "item SettingsListView 4\ntap Download\ntap Later\nquit\n", server);

            Assert.Contains("== ChangelogPopup \"Optional update\"", screen);
            Assert.Contains("[store] ", screen);
            Assert.Contains("== SettingsView", screen.Substring(screen.LastIndexOf("> tap Later")));
        }

        [Fact]
        public void ChangelogShowsTheServersPage()
        {
            var screen = HostSession.Run(HostSession.LogIn + "tap menu\nitem MenuListView 7\ntap Close\nquit\n");

            Assert.Contains("== ChangelogPopup \"Changelog\"", screen);
            Assert.Contains("query/api/v1/mobile/version/changelog", screen);
        }

        [Fact]
        public void LogsShowTheRequestsOfTheSession()
        {
            var screen = HostSession.Run(HostSession.LogIn + Settings + "item SettingsListView 7\nquit\n");

            Assert.Contains("== LogsView", screen);
            Assert.Contains("| Info | POST command/auth/mobile/login -> 200 OK", screen);
        }

        [Fact]
        public void NetworkRequestCacheListsACommandMadeOffline()
        {
            // With the network off, the comment line is expected to wait in the request cache,
            // which is listed from the first menu item's screen.
            var screen = HostSession.Run(HostSession.LogIn + "network off\n" + Report + "answer Action comment\ntype Editor Offline note\ntap Validate\ntap menu\nitem MenuListView 1\ntap ToolbarItem#2\nquit\n");

            Assert.Contains("ToolbarItem#2 [] fa_cloud_upload_orange.png", screen);
            var cache = screen.Substring(screen.LastIndexOf("== NetworkRequestCacheView"));
            Assert.Contains("1. Create | ", cache);
            Assert.Contains("/item | {", cache);
            Assert.Contains("\"designation\":\"Offline note\"", cache);
        }

        [Fact]
        public void OfflineCommandIsReplayedWhenTheNetworkComesBack()
        {
            using var server = new ServerProcess();
            // Both sessions share this server but have separate data folders. The note seen in the
            // second run can therefore only come from the server, which shows the queued command
            // was replayed after "network on".
            var screen = HostSession.Run(HostSession.LogIn + "network off\n" + Report + "answer Action comment\ntype Editor Offline note\ntap Validate\nnetwork on\n" + Settings + "item SettingsListView 8\nquit\n", server);
            var later = HostSession.Run(HostSession.LogIn + "item tabs 3\nitem ScheduledTasksList 1\nanswer Action edit intervention report\nquit\n", server);

            // After the replay, the cache view shows no Create entry and a disabled Load more,
            // meaning nothing is left queued.
            Assert.Contains("Button Button#1 [Load more] (disabled)", screen.Substring(screen.LastIndexOf("== NetworkRequestCacheView")));
            Assert.DoesNotContain("1. Create | ", screen.Substring(screen.LastIndexOf("== NetworkRequestCacheView")));
            Assert.Contains("Offline note | [Details]", later);
        }

        [Fact]
        public void DatabaseIsZippedAndMailedToSupport()
        {
            // Passing its own data folder lets the test open, after the run, the mail folder the
            // host wrote into.
            var folder = TestApp.NewFolder();
            var screen = HostSession.Run(HostSession.LogIn + Settings + "item SettingsListView 5\nquit\n", dataFolder: folder);

            Assert.Contains("(1 attachment)", screen);
            // Single fails unless exactly one zip was written, and the archive must hold only the
            // database file.
            var zip = Directory.GetFiles(Path.Combine(folder, "data", "mail"), "*.zip", SearchOption.AllDirectories).Single();
            using var archive = ZipFile.OpenRead(zip);
            Assert.Equal("Velvivio.db3", archive.Entries.Single().Name);
            archive.Entries.Single().ExtractToFile(Path.Combine(folder, "sent.db3"));
            // The extracted copy is opened with SQLite to check that it holds intervention rows,
            // not just an empty database.
            using var sent = new SQLite.SQLiteConnection(Path.Combine(folder, "sent.db3"));
            Assert.True(sent.ExecuteScalar<int>("SELECT COUNT(*) FROM InterventionRaw") > 0);
        }

        [Fact]
        public void AboutAppSettingsAndDeleteDownloadedFiles()
        {
            var folder = TestApp.NewFolder();
            // A part card is opened first, as in the catalogue test. The settings script then
            // shows About, opens app settings and confirms deleting downloaded files, after which
            // the files folder must be empty.
            var screen = HostSession.Run(HostSession.LogIn + "tap menu\nitem MenuListView 4\nitem RadTreeView#1 1\nitem RadTreeView#1 3\nback\n" + Settings
                + "item SettingsListView 1\nanswer Ok\nitem SettingsListView 3\nitem SettingsListView 6\nanswer Yes\nquit\n", dataFolder: folder);

            Assert.Contains("Version : 1.0.0 Build 1", screen);
            Assert.Contains("[settings] app settings opened", screen);
            Assert.Contains("Confirm delete downloaded files", screen);
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(folder, "data", "files")));
        }

        [Fact]
        public void AdvancedSettingsAreKeptAndShowTheCatalogueFilters()
        {
            // The second advanced setting is toggled, then the settings page is reopened and the
            // catalogue opened. This shows the choice is kept and brings up the Manufacturer
            // filter entry.
            var screen = HostSession.Run(HostSession.LogIn + Settings + "item SettingsListView 2\nitem AdvancedSettingsListView 2\nback\nitem SettingsListView 2\ntap menu\nitem MenuListView 4\nquit\n");

            Assert.Contains("2. Show catalog filters | [x]", screen.Substring(screen.LastIndexOf("== AdvancedSettingsView")));
            Assert.Contains("Entry Manufacturer \"\" (placeholder \"Manufacturer\")", screen);
        }
    }
}

namespace Velvivio.Tests
{
    using System;
    using System.Threading.Tasks;
    using Velvivio.Service.Part;
    using Velvivio.Toolkit.Ioc;

    /// <summary>
    /// The part search the catalogue's "load more" and manufacturer filter rest on, in the
    /// in-process app's cache.
    /// </summary>
    [Collection(InProcessApp.Name)]
    public class PartSearchTests
    {
        /// <summary>
        /// The catalogue searched below, which holds four parts according to the asserts.
        /// </summary>
        private static readonly Guid Catalog = Guid.Parse("19000000-0000-4000-8000-000000000001");

        [Fact]
        public async Task SearchIsPagedAndTheManufacturerMustMatchWhole()
        {
            InProcessApp.LogIn();
            var parts = Resolver.Resolve<IPartService>();

            // The asserts show that the fourth and fifth arguments are offset and page size, Item2
            // is the total match count and Item3 is the page. So 0,3 returns three of the four
            // parts and 3,3 returns the last one.
            var first = await parts.Search(Catalog, "", "", 0, 3, null);
            var more = await parts.Search(Catalog, "", "", 3, 3, null);
            // The manufacturer "Saunier Duval " with its trailing space is expected to match two
            // parts, while the prefix "Saunier" matches none.
            var saunier = await parts.Search(Catalog, "", "Saunier Duval ", 0, 100, null);
            var partial = await parts.Search(Catalog, "", "Saunier", 0, 100, null);

            Assert.Equal(4, first.Item2);
            Assert.Equal(new[] { "Circulateur UPM3 15-60", "Électrode d'allumage", "Joint de brûleur" }, first.Item3.Select(p => p.Designation));
            Assert.Equal(new[] { "Vase d'expansion 8 L" }, more.Item3.Select(p => p.Designation));
            Assert.Equal(2, saunier.Item2);
            Assert.Equal(0, partial.Item2);
        }
    }
}

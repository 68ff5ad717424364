/*
 * Checks how the app's request layer queues, replays and reacts to server answers by sending
 * requests through ProbeRequest, a RequestBase built from the container, to ScriptedServer, a
 * loopback HttpListener whose replies follow a list of status codes. Each test first calls
 * InProcessApp.LogIn, which signs the technician in, updates the cache and empties the queue, so
 * every test starts from the same state. The part and incremental-sync tests talk to the
 * in-process app's server instead and check its SQLite cache and log entries. The collection runs
 * these tests one at a time because they change shared connectivity, queue and read-only state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Velvivio.DataSource;
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Host.Platform;
using Velvivio.Model.Authentication;
using Velvivio.Model.Customer.Raw;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Resource;
using Velvivio.Service.Authentication;
using Velvivio.Service.Cache;
using Velvivio.Service.Cache.Network;
using Velvivio.Toolkit;
using Velvivio.Toolkit.CustomException;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Ioc;
using Velvivio.Toolkit.Logging;
using Velvivio.Toolkit.Messaging;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Model.ScheduledTask;
using Velvivio.Service.Background;
using Velvivio.Service.Intervention.Notifier;
using Velvivio.Service.Part;
using Velvivio.Service.User;
using Plugin.LocalNotification;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Velvivio.Tests
{
    /// <summary>
    /// The offline queue, its replay, the 401/403/423 answers, the incremental sync, a synced part
    /// read back, the periodic run, through the app's own RequestBase, NetworkRequestCacheService,
    /// CacheManagerService, PeriodicBackgroundService and NewTodoTasksNotifier in the in-process
    /// app. Codes the server stand-in never sends come from a loopback listener.
    /// </summary>
    [Collection(InProcessApp.Name)]
    public class SyncRuleTests
    {
        /// <summary>
        /// One report id for the whole class; ReportCreate and ItemCreate without an id both use
        /// it, which makes a queued item depend on a queued report.
        /// </summary>
        private static readonly Guid Report = Guid.NewGuid();

        [Fact]
        public async Task CommandIsQueuedOfflineBehindAQueuedDependencyAndOn503()
        {
            InProcessApp.LogIn();
            using var server = new ScriptedServer(503);
            var probe = new ProbeRequest();

            // With no network the report creation is still reported as Success: it goes to the
            // queue instead of the server.
            Connectivity.SetNetworkAccess(NetworkAccess.None);
            try
            {
                Assert.Equal(RequestResultEnum.Success, await probe.Send(ReportCreate(server)));
            }
            finally
            {
                // Network access is restored in finally so a failed assert does not leave later
                // tests offline.
                Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            }
            // Online again, the item for the same report is still held back because its report
            // waits in the queue, so nothing reaches the server.
            Assert.Equal(RequestResultEnum.Success, await probe.Send(ItemCreate(server, "behind")));
            Assert.Empty(server.Received);

            // Emptying the queue removes the dependency; the next item is sent, the script answers
            // 503, and the request is kept in the queue while Send still reports Success.
            await InProcessApp.Queue.RemoveAll();
            Assert.Equal(RequestResultEnum.Success, await probe.Send(ItemCreate(server, "busy")));
            Assert.Single(server.Received);
            Assert.Equal(new[] { "busy" }, (await InProcessApp.Queue.Get()).Select(r => r.Content));
            // Left empty for the next test.
            await InProcessApp.Queue.RemoveAll();
        }

        /// <summary>A part read back from its synced row keeps its catalog and its own category.</summary>
        [Fact]
        public async Task SyncedPartKeepsItsCatalogAndCategory()
        {
            InProcessApp.LogIn();
            // Assert.Single requires exactly one part named Joint de brûleur to come back from the
            // synced rows.
            var part = Assert.Single(await Resolver.Resolve<IPartService>().GetBy(p => p.Designation == "Joint de brûleur", p => p.Designation, 0, 1));

            Assert.Equal(Guid.Parse("19000000-0000-4000-8000-000000000001"), part.CatalogId);
            Assert.Equal(Guid.Parse("20000000-0000-4000-8000-000000000001"), part.CategoryId);
        }

        [Fact]
        public async Task ReplaySendsInOrderDropsRejectedAndKeepsWhatTheServerCannotTakeYet()
        {
            InProcessApp.LogIn();
            using var server = new ScriptedServer(200, 400, 421, 422, 500, 503);
            await NetworkRequestCache.Semaphore.WaitAsync();
            // Each row gets a new report id so no row waits on another; the semaphore is held
            // while they are enqueued and released before the replay, the same order the periodic
            // test uses.
            foreach (var name in new[] { "ok", "400", "421", "422", "500", "503", "after" })
                await InProcessApp.Queue.Enqueue(ItemCreate(server, name, Guid.NewGuid()));
            NetworkRequestCache.Semaphore.Release();

            await Resolver.Resolve<INetworkRequestCacheService>().TryExecuteAll();

            // Trace: the script answers ok with 200, then 400, 421, 422, 500 and 503 in turn;
            // replay stops at the 503, so after is never sent.
            Assert.Equal(new[] { "ok", "400", "421", "422", "500", "503" }, server.Received.Select(r => r.Body));
            // Rows answered 200, 400, 421, 422 and 500 leave the queue; the 503 row stays at its
            // head, followed by the unsent one.
            Assert.Equal(new[] { "503", "after" }, (await InProcessApp.Queue.Get()).Select(r => r.Content));
            await InProcessApp.Queue.RemoveAll();
        }

        [Fact]
        public async Task UnauthorizedLogsInAgainOnceWithTheStoredCredentials()
        {
            InProcessApp.LogIn();
            // Script 401 then 200: the first attempt gets 401, the app logs in once at the
            // listener's login path, which takes no status from the script, and the retry gets
            // 200.
            using var server = new ScriptedServer(401, 200) { LoginToken = "fresh" };

            Assert.Equal(RequestResultEnum.Success, await new ProbeRequest().Send(ItemCreate(server, "retried")));

            var login = Assert.Single(server.Logins);
            Assert.Contains("\"username\":\"lmartin\"", login);
            Assert.Contains("\"password\":\"Martin-2026\"", login);
            // The retry carries the token the scripted login handed out.
            Assert.Equal("Bearer fresh", server.Received.Last().Authorization);
            Assert.Equal(2, server.Received.Count);

            // With only 401s, one login and one retry are made before Failure; the third status is
            // never used.
            using var refusing = new ScriptedServer(401, 401, 401) { LoginToken = "fresh" };
            Assert.Equal(RequestResultEnum.Failure, await new ProbeRequest().Send(ItemCreate(refusing, "refused")));
            Assert.Single(refusing.Logins);
            Assert.Equal(2, refusing.Received.Count);
            // The logins above went to the scripted listeners, so the session is set up again with
            // the real server.
            InProcessApp.LogIn();
        }

        [Fact]
        public async Task MaintenanceTurnsReadOnlyAndForbiddenLogsOut()
        {
            InProcessApp.LogIn();
            // Script: 423 for the first command, 403 for the next one that reaches the server.
            using var server = new ScriptedServer(423, 403);
            var probe = new ProbeRequest();
            try
            {
                // 423 fails the request and switches the app to read-only.
                Assert.Equal(RequestResultEnum.Failure, await probe.Send(ItemCreate(server, "maintenance")));
                Assert.True(Configuration.IsReadonly);
                // While read-only the next command is refused without being sent, so the 403 is
                // still unused.
                Assert.Equal(RequestResultEnum.Failure, await probe.Send(ItemCreate(server, "not sent")));
                Assert.Single(server.Received);
                // The read-only message must be among the dialogs open on the main thread, and it
                // is answered so no dialog stays open.
                Assert.Contains(AppResources.YouCanUseVelvivioInReadonlyOnly, TestApp.OnMain(() => Task.FromResult(string.Join("\n", Dialogs.Describe()))));
                TestApp.OnMain(() => Task.FromResult(Dialogs.Answer(AppResources.Ok)));
            }
            finally
            {
                // Read-only is cleared in finally so the rest of this test and later tests can
                // send again.
                Configuration.IsReadonly = false;
            }

            var loggedOut = false;
            // A fresh object serves as the subscription key for the log-out notification.
            var subscriber = new object();
            LogoutMessagingService.BindNotifyLogout(subscriber, _ => loggedOut = true);
            // With read-only cleared the command reaches the server and gets 403, which throws
            // LogoutException and raises the log-out notification; the queue is left empty.
            await Assert.ThrowsAsync<LogoutException>(() => probe.Send(ItemCreate(server, "forbidden")));
            Assert.True(loggedOut);
            Assert.True(await Resolver.Resolve<INetworkRequestCacheService>().IsEmpty());
        }

        [Fact]
        public async Task IncrementalSyncFetchesOnlyOutdatedCategoriesFromTheirDateAndRemovesDeletedRows()
        {
            InProcessApp.LogIn();
            const string equipment = "04000000-0000-4000-8000-000000000004";
            var sqlite = Resolver.Resolve<ISQLiteCache>();
            // The equipment row must exist locally before the test; on failure the message carries
            // the last 80 log entries.
            var row = await sqlite.FindAsync<CustomerEquipmentInfoRaw>(equipment);
            Assert.True(row != null, string.Join("\n", Logger.Entries.TakeLast(80)));
            // The app's own token is used to delete the equipment directly on the server, outside
            // the app's request layer.
            var token = await Resolver.Resolve<IAuthenticationService>().GetTokenAsString();
            using (var client = new HttpClient { BaseAddress = new Uri(TestApp.Server.Url + "/") })
            {
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                var answer = await client.DeleteAsync($"command/v1/client/{row.ClientId}/equipment/{equipment}");
                Assert.True(answer.IsSuccessStatusCode);
            }
            // Taken after the delete, so the log check below sees only requests made by the sync.
            var since = DateTime.Now;

            // UpdateAll(false), the same call LogIn makes, is run on the main thread and awaited
            // there.
            TestApp.OnMain(async () => { await Resolver.Resolve<ICacheManagerService>().UpdateAll(false); return true; });

            var fetched = Logger.Entries.Where(e => e.Date >= since && e.Message.StartsWith("GET ")).Select(e => e.Message).ToList();
            // Equipment is fetched from a date and deleted rows are fetched, while customers and
            // parts are not requested; the deleted row must then be gone from SQLite.
            Assert.Contains(fetched, m => m.Contains("mobile/equipments?page=1&fromDate="));
            Assert.Contains(fetched, m => m.Contains("mobile/deleted/rows?fromDate="));
            Assert.DoesNotContain(fetched, m => m.Contains("mobile/customers?") || m.Contains("mobile/parts?"));
            Assert.Null(await sqlite.FindAsync<CustomerEquipmentInfoRaw>(equipment));
        }

        [Fact]
        public async Task PeriodicRunReplaysTheQueueThenSynchronises()
        {
            InProcessApp.LogIn();
            using var server = new ScriptedServer();
            await NetworkRequestCache.Semaphore.WaitAsync();
            // One queued command with its own report id, enqueued under the semaphore as in the
            // replay test.
            await InProcessApp.Queue.Enqueue(ItemCreate(server, "periodic", Guid.NewGuid()));
            NetworkRequestCache.Semaphore.Release();
            var since = DateTime.Now;
            var periodic = new PeriodicBackgroundService(() => new ContentPage(), Resolver.Resolve<INetworkRequestCacheService>(),
                Resolver.Resolve<ICacheManagerService>(), Resolver.Resolve<IUserService>(), Resolver.Resolve<INewTodoTasksNotifier>());

            // One run on the main thread must send the queued command, leave the queue empty and
            // then ask the server for outdated data.
            TestApp.OnMain(async () => { await periodic.Run(); return true; });

            Assert.Equal("periodic", Assert.Single(server.Received).Body);
            Assert.True(await Resolver.Resolve<INetworkRequestCacheService>().IsEmpty());
            Assert.Contains(Logger.Entries, e => e.Date >= since && e.Message.Contains("mobile/outdated-data"));
        }

        [Fact]
        public async Task NewToDoTasksAreAnnouncedInTheAppAndInTheBackgroundByANotification()
        {
            InProcessApp.LogIn();
            var notifier = Resolver.Resolve<INewTodoTasksNotifier>();
            var announced = 0;
            Resolver.Resolve<IApplicationMessagingService>().BindNotifyNewTodoTasks(new object(), (_, count) => announced = count);
            // Clearing the known to-do tasks and setting the date to now is what lets the next
            // Notify announce a count above zero.
            NewTodoTasksNotifier.CurrentTodoTasks = new List<IScheduledTaskNewed>();
            NewTodoTasksNotifier.CurrentDate = DateTime.Now;

            // In the foreground the count arrives through the application messaging service and
            // the new-tasks flag is set.
            await notifier.Notify();
            Assert.True(announced > 0);
            Assert.True(NewTodoTasksNotifier.IsNewTodoTasks);

            // Sleep puts the app in the background before the second Notify.
            TestApp.OnMain(() => { HostApplication.Sleep(); return Task.FromResult(true); });
            try
            {
                await notifier.Notify();
                // The expected text is the singular message for a count of 1, otherwise the plural
                // format filled with the count, for example 3.
                var text = announced == 1 ? AppResources.NewInterventionIsAvailable : string.Format(AppResources.NewInterventionsAreAvailable, announced);
                // The host's notification center keeps delivered notifications so their
                // descriptions can be checked.
                var shown = ((HostNotificationService)LocalNotificationCenter.Current).Delivered.Select(n => n.Description);
                Assert.Contains(text, shown);
            }
            finally
            {
                // Resume runs in finally so later tests find the app in the foreground.
                TestApp.OnMain(() => { HostApplication.Resume(); return Task.FromResult(true); });
            }
        }

        /// <summary>
        /// A create request for the class-wide report, sent to the scripted listener.
        /// </summary>
        private static IHttpRequest ReportCreate(ScriptedServer server)
            => HttpRequestFactory.CreateInterventionReport(RequestTypeEnum.Create, server.BaseAddress, $"command/v1/intervention/report/{Report}", "report", Report, Guid.NewGuid());

        /// <summary>
        /// An item create request under the report's item path; without a report id it uses the
        /// class-wide one, tying it to ReportCreate.
        /// </summary>
        private static IHttpRequest ItemCreate(ScriptedServer server, string body, Guid? report = null)
            => HttpRequestFactory.CreateInterventionReportItem(RequestTypeEnum.Create, server.BaseAddress, $"command/v1/intervention/report/{report ?? Report}/item", body, Guid.NewGuid(), report ?? Report, true);

        /// <summary>
        /// The app's own RequestBase, joined with the app's services, sending one request.
        /// </summary>
        private sealed class ProbeRequest : RequestBase
        {
            /// <summary>
            /// Every dependency comes from the container, so requests go through the same cache,
            /// connectivity, authentication and messaging the app uses.
            /// </summary>
            public ProbeRequest()
                : base(Resolver.Resolve<IHttpClientFactory>(), Resolver.Resolve<IAuthenticationRequest>(), Resolver.Resolve<IConnectivity>(),
                       Resolver.Resolve<INetworkRequestCache>(), Resolver.Resolve<IAkavacheCache>(), Resolver.Resolve<IExceptionChecker>(),
                       Resolver.Resolve<IUserMessageManager>(), Resolver.Resolve<IApplicationMessagingService>())
            {
            }

            /// <summary>
            /// Exposes TryExecute for one request.
            /// </summary>
            public Task<RequestResultEnum> Send(IHttpRequest request) => TryExecute(request);
        }
    }

    /// <summary>
    /// Tests that change the in-process app's shared state (connectivity, queue, read-only mode,
    /// logged-in user) run one at a time.
    /// </summary>
    [CollectionDefinition(Name)]
    public class InProcessApp
    {
        /// <summary>
        /// Shared by the Collection attributes on PlanningRuleTests and SyncRuleTests.
        /// </summary>
        public const string Name = "in-process app";

        /// <summary>
        /// Resolved again on each access.
        /// </summary>
        public static INetworkRequestCache Queue => Resolver.Resolve<INetworkRequestCache>();

        /// <summary>The technician logs in on the in-process app and its cache is brought up to date, as the login page does.</summary>
        public static void LogIn()
            => TestApp.OnMain(async () =>
            {
                // The login page opens the SQLite cache when it first appears.
                for (var i = 0; i < 600 && !Resolver.Resolve<ISQLiteCache>().IsInitialized; i++)
                    await Task.Delay(100);
                // The same credentials the unauthorized test later finds in the scripted login
                // body.
                var result = await Resolver.Resolve<IAuthenticationService>().Login(new UserIdentity { Username = "lmartin", Password = "Martin-2026" });
                Assert.True(result.IsAuthenticated);
                await Resolver.Resolve<ICacheManagerService>().UpdateAll(false);
                await Resolver.Resolve<IUserService>().SetConnectedUser();
                // Each test starts with an empty offline queue.
                await Queue.RemoveAll();
                return true;
            });
    }

    /// <summary>
    /// A loopback server that answers each command with the next status of its script (200 once
    /// the script is spent), answers logins with a token, and records what it was sent.
    /// </summary>
    public sealed class ScriptedServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Statuses still to hand out to commands, in order.
        /// </summary>
        private readonly Queue<int> _statuses;

        public ScriptedServer(params int[] statuses)
        {
            _statuses = new Queue<int>(statuses);
            // Bound to loopback on the port TestApp.FreePort returns.
            BaseAddress = new Uri($"http://127.0.0.1:{TestApp.FreePort()}/");
            _listener.Prefixes.Add(BaseAddress.ToString());
            _listener.Start();
            // The serve loop runs in the background until the listener is closed.
            Task.Run(Serve);
        }

        public Uri BaseAddress { get; }
        public string LoginToken { get; set; } = "token";
        /// <summary>
        /// Each command's Authorization header and body, in arrival order.
        /// </summary>
        public List<(string Authorization, string Body)> Received { get; } = new List<(string, string)>();
        public List<string> Logins { get; } = new List<string>();

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Closing the listener in Dispose makes this wait throw, which ends the loop.
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                // The request body is read in full before the lock is taken.
                var body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                int status;
                string reply;
                // The lists and the script are changed under a lock on Received.
                lock (Received)
                {
                    // Login requests are answered with LoginToken and never consume a scripted
                    // status.
                    if (context.Request.Url.AbsolutePath.EndsWith("/auth/mobile/login"))
                    {
                        Logins.Add(body);
                        status = 200;
                        reply = $"{{\"status\":200,\"isSuccess\":true,\"data\":{{\"token\":\"{LoginToken}\",\"is_readonly\":false}}}}";
                    }
                    else
                    {
                        Received.Add((context.Request.Headers["Authorization"], body));
                        // Trace: new ScriptedServer(401, 200) answers its first command 401, its
                        // second 200, and every later one 200.
                        status = _statuses.Count > 0 ? _statuses.Dequeue() : 200;
                        // The JSON envelope repeats the status and sets isSuccess only for 200.
                        reply = $"{{\"status\":{status},\"isSuccess\":{(status == 200 ? "true" : "false")},\"data\":{{}}}}";
                    }
                }
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(reply));
                // Closing the response sends it to the client.
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}

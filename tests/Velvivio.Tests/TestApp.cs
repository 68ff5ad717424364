using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Velvivio.Host.Platform;
using Xamarin.Forms;

namespace Velvivio.Tests
{
    /// <summary>
    /// The app, started once per test run in this process as the host stand-in starts it (its
    /// Bootstrapper joins the parts), against a server stand-in of its own.
    /// </summary>
    public static class TestApp
    {
        private static readonly Lazy<ServerProcess> LazyServer = new Lazy<ServerProcess>(() =>
        {
            var folder = NewFolder();
            Environment.SetEnvironmentVariable("VELVIVIO_DATA", Path.Combine(folder, "data"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(folder, "xdg"));
            var server = new ServerProcess();
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => server.Dispose();
            Environment.SetEnvironmentVariable("VELVIVIO_SERVER_URL", server.Url);
            var started = new ManualResetEventSlim();
            var thread = new Thread(HostDispatcher.Main.Run) { IsBackground = true, Name = "main" };
            HostDispatcher.Main.BeginInvoke(() =>
            {
                HostPlatform.Init();
                HostApplication.Load(Velvivio.Host.Program.CreateApp());
                started.Set();
            });
            thread.Start();
            started.Wait(TimeSpan.FromMinutes(1));
            return server;
        });

        /// <summary>The server the in-process app talks to.</summary>
        public static ServerProcess Server => LazyServer.Value;

        public static void Start() => _ = LazyServer.Value;

        /// <summary>Runs on the app's main thread and waits for the result.</summary>
        public static T OnMain<T>(Func<Task<T>> work)
        {
            Start();
            var task = new TaskCompletionSource<Task<T>>();
            HostDispatcher.Main.BeginInvoke(() => task.SetResult(work()));
            return task.Task.Result.GetAwaiter().GetResult();
        }

        public static string Root
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "Velvivio.sln")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        public static string Built(string project) =>
            Path.Combine(Root, "stubs", project, "bin", AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug", "net10.0", project + ".dll");

        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "velvivio-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// The server stand-in with the example data, on a loopback port of its own.
    /// </summary>
    public sealed class ServerProcess : IDisposable
    {
        private readonly Process _process;

        /// <param name="dataFile">The data file the server loads; the example data when none is given.</param>
        /// <param name="maintenance">Started in maintenance (VELVIVIO_MAINTENANCE).</param>
        public ServerProcess(string dataFile = null, bool maintenance = false)
        {
            Url = $"http://127.0.0.1:{TestApp.FreePort()}";
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            if (maintenance)
                start.Environment["VELVIVIO_MAINTENANCE"] = "1";
            foreach (var arg in new[] { TestApp.Built("Velvivio.Server"), "--urls", Url, dataFile ?? Path.Combine(TestApp.Root, "stubs/Velvivio.Server/data/example.json") })
                start.ArgumentList.Add(arg);
            _process = Process.Start(start);
            _process.OutputDataReceived += (s, e) => { };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            var port = new Uri(Url).Port;
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    using var client = new TcpClient("127.0.0.1", port);
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public string Url { get; }

        /// <summary>An HTTP client logged in to this server, as the back office or another phone.</summary>
        public HttpClient SignedIn(string username, string password)
        {
            var http = new HttpClient { BaseAddress = new Uri(Url) };
            var login = http.PostAsync("command/auth/mobile/login",
                new StringContent($"{{\"username\":\"{username}\",\"password\":\"{password}\"}}", Encoding.UTF8, "application/json")).Result;
            http.DefaultRequestHeaders.Add("Authorization", "Bearer " + (string)JObject.Parse(login.Content.ReadAsStringAsync().Result)["data"]["token"]);
            return http;
        }

        public void Dispose()
        {
            if (!_process.HasExited)
                _process.Kill();
        }
    }

    /// <summary>
    /// A run of the app on the host stand-in, as the README starts it: a script of typed lines in,
    /// the screens printed out. Each session has its own phone (data folders) and, unless one is
    /// given, its own server.
    /// </summary>
    public static class HostSession
    {
        /// <param name="midway">Run while the app is still open, once the script's lines before a "midway" line are done.</param>
        public static string Run(string script, ServerProcess server = null, string dataFolder = null, Action midway = null)
        {
            var own = server == null ? new ServerProcess() : null;
            try
            {
                var folder = dataFolder ?? TestApp.NewFolder();
                var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
                start.ArgumentList.Add(TestApp.Built("Velvivio.Host"));
                start.Environment["VELVIVIO_SERVER_URL"] = (server ?? own).Url;
                start.Environment["VELVIVIO_DATA"] = Path.Combine(folder, "data");
                start.Environment["XDG_DATA_HOME"] = Path.Combine(folder, "xdg");
                using var process = Process.Start(start);
                var printed = new StringBuilder();
                var output = Task.Run(() =>
                {
                    int c;
                    while ((c = process.StandardOutput.Read()) >= 0)
                        lock (printed)
                            printed.Append((char)c);
                    return printed.ToString();
                });
                var errors = process.StandardError.ReadToEndAsync();
                var parts = script.Replace("\r", "").Split("midway\n");
                process.StandardInput.Write(parts[0]);
                if (parts.Length > 1)
                {
                    // The host echoes "> show" only once every line before it is done.
                    process.StandardInput.Write("show\n");
                    process.StandardInput.Flush();
                    while (!output.IsCompleted)
                    {
                        lock (printed)
                            if (printed.ToString().Contains("> show"))
                                break;
                        Thread.Sleep(100);
                    }
                    midway();
                    process.StandardInput.Write(parts[1]);
                }
                process.StandardInput.Close();
                if (!process.WaitForExit(180_000))
                    process.Kill();
                return output.Result + errors.Result;
            }
            finally
            {
                own?.Dispose();
            }
        }

        /// <summary>The lines that log a technician in from the login page.</summary>
        public const string LogIn = "type UsernameField lmartin\ntype PasswordField Martin-2026\ntap Login\n";
    }
}

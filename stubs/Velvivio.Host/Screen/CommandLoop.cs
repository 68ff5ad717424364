// Host's session: starts the platform and the app on the main thread, then reads the user's lines from stdin and prints the screen after each.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Velvivio.Host.Platform;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace Velvivio.Host.Screen
{
    public static class CommandLoop
    {
        /// <summary>The app has settled when the main thread has had nothing to do for this long.</summary>
        private static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300);

        /// <summary>Async work the command started (not HTTP) is waited for at most this long past the last work item.</summary>
        private static readonly TimeSpan PendingGrace = TimeSpan.FromSeconds(3);

        /// <summary>
        /// Makes the calling thread the main thread, installs the platform, creates the app with
        /// createApp and runs the session; returns the exit code.
        /// </summary>
        public static int Run(Func<Application> createApp, TextReader input)
        {
            var exitCode = 0;
            var dispatcher = HostDispatcher.Main;
            dispatcher.UnhandledException += e => Console.WriteLine($"[crash] {e.GetType().Name}: {e.Message}{Environment.NewLine}{e.StackTrace}");
            HttpActivity.Start();
            VisualElementExtensions.SnackBarShown += (sender, e) => Console.WriteLine($"[snackbar] {e.Message}");

            var session = new Thread(() =>
            {
                try
                {
                    dispatcher.Invoke(() =>
                    {
                        HostPlatform.Init();
                        HostApplication.Load(createApp());
                    });
                    Session(input);
                }
                catch (Exception e)
                {
                    Console.WriteLine($"[host] {e}");
                    exitCode = 1;
                }
                finally
                {
                    dispatcher.Stop();
                }
            })
            {
                IsBackground = true,
                Name = "session",
            };
            session.Start();
            dispatcher.Run();
            return exitCode;
        }

        private static void Session(TextReader input)
        {
            PrintScreen();
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                if (line.StartsWith("#", StringComparison.Ordinal))
                {
                    Console.WriteLine(line);
                    continue;
                }
                Console.WriteLine($"> {line}");
                var space = line.IndexOf(' ');
                var command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
                var arguments = space < 0 ? string.Empty : line.Substring(space + 1);
                if (command == "quit")
                {
                    break;
                }
                var timers = Timer.ActiveCount;
                var error = HostDispatcher.Main.Invoke(() => Commands.Execute(command, arguments));
                if (error != null)
                {
                    Console.WriteLine($"! {error}");
                }
                PrintScreen(timers);
            }
            Console.WriteLine("[host] bye");
        }

        /// <param name="timers">The timers active before the command: one it started (a search's debounce, a delay) is waited for a few seconds.</param>
        private static void PrintScreen(long timers = long.MaxValue)
        {
            if (!Settle(timers))
            {
                Console.WriteLine($"[host] the app is still busy after {SettleLimit.TotalSeconds:0} s");
            }
            Console.WriteLine(HostDispatcher.Main.Probe(() => new ScreenReader().ToString()));
        }

        /// <summary>VELVIVIO_SETTLE_SECONDS: the longest wait for the app to settle after a command (default 60).</summary>
        private static TimeSpan SettleLimit =>
            TimeSpan.FromSeconds(int.TryParse(Environment.GetEnvironmentVariable("VELVIVIO_SETTLE_SECONDS"), out var seconds) && seconds > 0 ? seconds : 60);

        /// <summary>Thread-pool threads at work and work items queued, such as a fired timer's callback or a search off the main thread.</summary>
        private static long PoolWork
        {
            get
            {
                ThreadPool.GetMaxThreads(out var max, out _);
                ThreadPool.GetAvailableThreads(out var free, out _);
                return max - free + ThreadPool.PendingWorkItemCount;
            }
        }

        /// <summary>
        /// Waits until the main thread has been idle for a while, no HTTP request is in flight, the
        /// async work the command started, on the main thread or the thread pool, has finished (or
        /// waits on a dialog, or has been quiet a few seconds), the timers it started have fired (or
        /// a few seconds have passed), and showing the pages brought nothing new.
        /// </summary>
        private static bool Settle(long timers)
        {
            var dispatcher = HostDispatcher.Main;
            var limit = SettleLimit;
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < limit)
            {
                Thread.Sleep(25);
                if (dispatcher.IsBusy || dispatcher.SinceLastWork < Quiet || HttpActivity.InFlight > 0)
                {
                    continue;
                }
                if ((dispatcher.PendingOperations > 0 || PoolWork > 0) && !Dialogs.HasPending && dispatcher.SinceLastWork < PendingGrace)
                {
                    continue;
                }
                if (Timer.ActiveCount > timers && clock.Elapsed < PendingGrace)
                {
                    continue;
                }
                if (!dispatcher.Probe(HostApplication.RealizeAll))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

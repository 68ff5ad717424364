// Stand-in for 001's MainActivity: starts the app with the host's ten platform services, on the headless platform, driven from stdin.
using System;
using Velvivio.Core;
using Velvivio.Host.Screen;
using Velvivio.Host.Services;

namespace Velvivio.Host
{
    public static class Program
    {
        public static int Main()
        {
            return CommandLoop.Run(CreateApp, Console.In);
        }

        /// <summary>The app with the host's ten platform services, as the activity creates it.</summary>
        public static VelvivioApp CreateApp()
        {
            return new VelvivioApp(
                new UserNotificationHost(),
                new ApplicationBadgeHost(),
                new PrintServiceHost(),
                new MailServiceHost(),
                new LauncherServiceHost(),
                new KeyboardServiceHost(),
                new EnvironmentHost(),
                new ConnectivityHost(),
                new ExceptionCheckerHost(),
                new ApplicationStoreManagerHost());
        }
    }
}

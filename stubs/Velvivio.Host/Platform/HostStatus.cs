// Stand-in for the phone's overlays the services draw (the progress spinner), read by the host's screen.
namespace Velvivio.Host.Platform
{
    public static class HostStatus
    {
        /// <summary>The message of the spinner shown over the app, or null when none is.</summary>
        public static volatile string Spinner;
    }
}

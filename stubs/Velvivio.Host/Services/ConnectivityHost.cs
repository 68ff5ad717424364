// Stand-in for 001's Connectivity: the server is reachable when a TCP connection to its host and port succeeds within two seconds.
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Velvivio.Toolkit.Network;

namespace Velvivio.Host.Services
{
    public class ConnectivityHost : IConnectivity
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(2);

        /// <summary>Every failure, name resolution and time-out included, gives false.</summary>
        public async Task<bool> IsRemoteReachable(Uri serverUri)
        {
            try
            {
                using (var client = new TcpClient())
                using (var cancel = new CancellationTokenSource(Timeout))
                {
                    await client.ConnectAsync(serverUri.Host, serverUri.Port, cancel.Token).ConfigureAwait(false);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

/*
 * Checks whether a server answers by opening a TCP socket to the URI's host and port with a
 * two-second connect timeout, reporting any failure as false rather than throwing.
 */
using Velvivio.Toolkit.Network;
using System;
using System.Threading;
using System.Threading.Tasks;
using Java.Net;

namespace Velvivio.Droid.Services
{
    public class Connectivity : IConnectivity
    {
        public async Task<bool> IsRemoteReachable(Uri serverUri)
        {
            return await Task.Run(async () =>
            {
                try
                {
                    var tcs = new TaskCompletionSource<InetSocketAddress>();
                    // The InetSocketAddress constructor resolves the host name, so it runs on its
                    // own thread and hands the result back through the TaskCompletionSource.
                    new Thread(() =>
                    {
                        var socketAddr = new InetSocketAddress(serverUri.Host, serverUri.Port);
                        tcs.TrySetResult(socketAddr);
                    }).Start();
                    var sockaddr = await tcs.Task;
                    if (sockaddr == null) return false;

                    using (var sock = new Socket())
                    {
                        // The timeout is in milliseconds; reaching the next line means the connect
                        // succeeded, and leaving the using block closes the socket.
                        await sock.ConnectAsync(sockaddr, 2000);
                        return true;
                    }
                }
                catch (ConnectException)
                {
                    // Every catch returns false, so refused, unresolvable and timed-out hosts look
                    // alike to callers.
                    return false;
                }
                catch (UnknownHostException)
                {
                    return false;
                }
                catch (SocketTimeoutException)
                {
                    return false;
                }
                catch (Java.IO.IOException)
                {
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            });
        }
    }
}

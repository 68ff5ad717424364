/*
 * Asynchronously reports whether the given server URI can be reached.
 */
using System;
using System.Threading.Tasks;

namespace Velvivio.Toolkit.Network
{
    public interface IConnectivity
    {
        Task<bool> IsRemoteReachable(Uri serverUri);
    }
}

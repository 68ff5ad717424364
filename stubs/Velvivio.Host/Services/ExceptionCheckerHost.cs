// Stand-in for 001's ExceptionCheckerDroid: the same communication failures, with this machine's socket, TLS and I/O exceptions in place of Java's.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Authentication;
using Velvivio.Toolkit;

namespace Velvivio.Host.Services
{
    public class ExceptionCheckerHost : IExceptionChecker
    {
        private static readonly Type[] CommunicationExceptions =
        {
            typeof(SocketException),
            typeof(AuthenticationException),
            typeof(OperationCanceledException),
            typeof(WebException),
            typeof(HttpRequestException),
            typeof(IOException),
            typeof(NullReferenceException),
            typeof(ObjectDisposedException),
        };

        /// <summary>The type or any subclass of it counts (TaskCanceledException through OperationCanceledException).</summary>
        public bool IsCommunicationException(Exception exception)
        {
            var type = exception.GetType();
            foreach (var communication in CommunicationExceptions)
            {
                if (communication.IsAssignableFrom(type))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

/*
 * Treats an exception as communication-related when its runtime type is, or derives from, one of a
 * fixed list of types, among them socket, SSL, HTTP, I/O, cancellation and disposal exceptions.
 */
using Java.Net;
using Velvivio.Toolkit;
using System;

namespace Velvivio.Droid.Services
{
    public class ExceptionCheckerDroid : IExceptionChecker
    {
        public bool IsCommunicationException(Exception exception)
        {
            // Only the outer exception is checked, not InnerException; a null argument throws
            // here.
            var exceptionType = exception.GetType();
            if (IsInstanceOf(exceptionType, typeof(SocketException)) ||
                IsInstanceOf(exceptionType, typeof(Javax.Net.Ssl.SSLException)) ||
                IsInstanceOf(exceptionType, typeof(ConnectException)) ||
                IsInstanceOf(exceptionType, typeof(System.OperationCanceledException)) ||
                IsInstanceOf(exceptionType, typeof(System.Threading.Tasks.TaskCanceledException)) ||
                IsInstanceOf(exceptionType, typeof(Android.OS.OperationCanceledException)) ||
                IsInstanceOf(exceptionType, typeof(System.Net.WebException)) ||
                IsInstanceOf(exceptionType, typeof(System.Net.Http.HttpRequestException)) ||
                IsInstanceOf(exceptionType, typeof(Java.IO.IOException)) ||
                IsInstanceOf(exceptionType, typeof(NullReferenceException)) ||
                IsInstanceOf(exceptionType, typeof(ObjectDisposedException)))
            {
                return true;
            }

            return false;
        }

        private static bool IsInstanceOf(Type descendantType, Type baseType)
        {
            // IsSubclassOf excludes the type itself, hence the equality check; for example
            // TaskCanceledException matches OperationCanceledException as its subclass.
            return descendantType.IsSubclassOf(baseType) || descendantType == baseType;
        }
    }
}

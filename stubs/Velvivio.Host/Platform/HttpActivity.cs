// Host's watch on the app's HTTP requests in flight (System.Net.Http's diagnostic events), so a command's screen waits for its server calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Velvivio.Host.Platform
{
    public sealed class HttpActivity : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        private static readonly HttpActivity Instance = new HttpActivity();
        private static int _inFlight;
        private static IDisposable _subscription;

        public static int InFlight => Math.Max(0, Volatile.Read(ref _inFlight));

        public static void Start() => _subscription ??= DiagnosticListener.AllListeners.Subscribe(Instance);

        void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this);
            }
        }

        void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
            {
                Interlocked.Increment(ref _inFlight);
            }
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
            {
                Interlocked.Decrement(ref _inFlight);
            }
        }

        void IObserver<DiagnosticListener>.OnCompleted()
        {
        }

        void IObserver<DiagnosticListener>.OnError(Exception error)
        {
        }

        void IObserver<KeyValuePair<string, object>>.OnCompleted()
        {
        }

        void IObserver<KeyValuePair<string, object>>.OnError(Exception error)
        {
        }
    }
}

// Stand-in for Android's UI thread and its looper: one thread with a queue, also the SynchronizationContext that awaits come back to.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace Velvivio.Host.Platform
{
    public sealed class HostDispatcher : SynchronizationContext
    {
        private readonly BlockingCollection<WorkItem> _queue = new BlockingCollection<WorkItem>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private Thread _thread;
        private int _busy;
        private int _operations;
        private long _lastWork;

        public static HostDispatcher Main { get; } = new HostDispatcher();

        private HostDispatcher()
        {
        }

        public bool IsMainThread => Thread.CurrentThread == _thread;

        /// <summary>Async void methods (commands, event handlers) started on the main thread and not finished yet.</summary>
        public int PendingOperations => Volatile.Read(ref _operations);

        /// <summary>True while an item is queued or running, timer ticks left aside.</summary>
        public bool IsBusy => Volatile.Read(ref _busy) > 0;

        /// <summary>Time since the last queued item (not a timer tick) finished.</summary>
        public TimeSpan SinceLastWork => TimeSpan.FromTicks(_clock.Elapsed.Ticks - Interlocked.Read(ref _lastWork));

        /// <summary>Raised on the main thread when an exception escapes a queued item, as a crash would on the phone.</summary>
        public event Action<Exception> UnhandledException;

        public void BeginInvoke(Action action) => Enqueue(action, true);

        /// <summary>Timer ticks do not count as work when the host waits for the app to settle.</summary>
        public void BeginInvokeTick(Action action) => Enqueue(action, false);

        /// <summary>Runs the action on the main thread and waits for it, passing its exception on.</summary>
        public T Invoke<T>(Func<T> func) => Invoke(func, true);

        /// <summary>Like Invoke, for the host's own look at the app: it does not count as the app's work.</summary>
        public T Probe<T>(Func<T> func) => Invoke(func, false);

        private T Invoke<T>(Func<T> func, bool isWork)
        {
            if (IsMainThread)
            {
                return func();
            }
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(() =>
                {
                    try
                    {
                        result = func();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                }, isWork);
                done.Wait();
            }
            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
            return result;
        }

        public void Invoke(Action action) => Invoke<object>(() =>
        {
            action();
            return null;
        });

        /// <summary>Makes the calling thread the main thread and runs the queue until Stop.</summary>
        public void Run()
        {
            _thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            foreach (var item in _queue.GetConsumingEnumerable())
            {
                try
                {
                    item.Action();
                }
                catch (Exception e)
                {
                    UnhandledException?.Invoke(e);
                }
                finally
                {
                    if (item.IsWork)
                    {
                        Interlocked.Exchange(ref _lastWork, _clock.Elapsed.Ticks);
                        Interlocked.Decrement(ref _busy);
                    }
                }
            }
        }

        public void Stop() => _queue.CompleteAdding();

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state), true);

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        public override SynchronizationContext CreateCopy() => this;

        private void Enqueue(Action action, bool isWork)
        {
            if (isWork)
            {
                Interlocked.Increment(ref _busy);
            }
            try
            {
                _queue.Add(new WorkItem(action, isWork));
            }
            catch (InvalidOperationException)
            {
                // The host is shutting down: work posted after quit is dropped, as when the activity is gone.
                if (isWork)
                {
                    Interlocked.Decrement(ref _busy);
                }
            }
        }

        private readonly struct WorkItem
        {
            public WorkItem(Action action, bool isWork)
            {
                Action = action;
                IsWork = isWork;
            }

            public Action Action { get; }

            public bool IsWork { get; }
        }
    }
}

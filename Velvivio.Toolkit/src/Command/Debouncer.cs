/*
 * Runs an action once after a delay, restarting the delay on each Init call, so only the last call
 * in a burst fires. The timer and identifier are static, so every caller in the app shares one
 * debounce slot. A new Init call cancels whatever an earlier caller had pending.
 */
using System;
using System.Threading;

namespace Velvivio.Toolkit.Command
{
    public static class Debouncer
    {
        private static Timer? _debounceTimerInterval;
        private static long _identifier;

        public static void Init(int dueTime, Action debounceAction)
        {
            // The identifier marks the latest Init call. A callback from a replaced timer that is
            // already queued sees a different identifier and does nothing.
            _identifier = DateTime.Now.Ticks;
            DebouncerState entry = new DebouncerState(_identifier, debounceAction);
            try
            {
                _debounceTimerInterval?.Dispose();
            }
            finally
            {
                // A period of Timeout.Infinite makes the timer fire once. Creating it in finally
                // installs the new timer even if disposing the old one throws.
                _debounceTimerInterval = new Timer(DebounceTimerIntervalOnTick, entry, dueTime, Timeout.Infinite);
            }
        }

        private static void DebounceTimerIntervalOnTick(object state)
        {
            try
            {
                _debounceTimerInterval?.Dispose();
            }
            finally
            {
                if (state is DebouncerState entry && entry.Identifier == _identifier)
                {
                    // Runs on a thread-pool timer thread, not the UI thread. An action that
                    // touches views must marshal back itself.
                    entry.Action?.Invoke();
                }
                _debounceTimerInterval = null;
            }
        }
    }

    internal class DebouncerState
    {
        public DebouncerState(long identifier, Action action)
        {
            Identifier = identifier;
            Action = action;
        }

        public long Identifier { get; }
        public Action Action { get; }
    }
}

using System.Collections.Generic;
using System.Linq;
using Velvivio.Toolkit.Logging;
using Velvivio.Toolkit.ViewModel;

namespace Velvivio.ViewModel.Log
{
    /// <summary>
    /// Shows the entries the app has logged, the newest first.
    /// </summary>
    public class LogsViewModel : ViewModelBase, ILogsViewModel
    {
        private IList<LogEntry> _logs = new List<LogEntry>();

        public IList<LogEntry> Logs
        {
            get => _logs;
            private set
            {
                _logs = value;
                RaisePropertyChanged(nameof(Logs));
            }
        }

        /// <summary>
        /// Takes a snapshot of the logger's entries; later entries show on the next call.
        /// </summary>
        public void Initialize()
        {
            Logs = Logger.Entries.Reverse().ToList();
        }
    }
}

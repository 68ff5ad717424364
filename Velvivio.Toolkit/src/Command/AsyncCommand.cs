using System;
using System.Threading.Tasks;

namespace Velvivio.Toolkit.Command
{
    /// <summary>
    /// Xamarin.Forms Command that runs a Task. Execute starts the task and returns without waiting
    /// for it, as any ICommand does. Without a canExecute delegate the command is always enabled,
    /// and ChangeCanExecute asks bound controls to check again.
    /// </summary>
    public class AsyncCommand : Xamarin.Forms.Command, IAsyncCommand
    {
        public AsyncCommand(Func<Task> execute, Func<bool>? canExecute = null)
            : base(async _ => await execute(), _ => canExecute?.Invoke() ?? true)
        {
        }

        /// <summary>
        /// The command parameter is passed to both delegates.
        /// </summary>
        public AsyncCommand(Func<object, Task> execute, Func<object, bool>? canExecute = null)
            : base(async parameter => await execute(parameter), parameter => canExecute?.Invoke(parameter) ?? true)
        {
        }
    }
}

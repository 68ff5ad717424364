/*
 * Adds a parameterless ChangeCanExecute method to ICommand for implementers to provide.
 */
using System.Windows.Input;

namespace Velvivio.Toolkit.Command
{
		public interface IAsyncCommand: ICommand
		{
			void ChangeCanExecute();
		}
}

using System.Windows.Input;
using Velvivio.Toolkit.Command;

namespace Velvivio.Toolkit.Extensions
{
    public static class CommandExtension
    {
        /// <summary>
        /// Asks bound controls to check CanExecute again. Commands other than Xamarin.Forms
        /// commands and IAsyncCommand have no way to say so and are left alone.
        /// </summary>
        public static void ChangeCanExecute(this ICommand command)
        {
            switch (command)
            {
                case IAsyncCommand asyncCommand:
                    asyncCommand.ChangeCanExecute();
                    break;
                case Xamarin.Forms.Command formsCommand:
                    formsCommand.ChangeCanExecute();
                    break;
            }
        }
    }
}

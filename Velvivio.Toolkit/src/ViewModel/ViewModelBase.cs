/*
 * Base for view models that notify bindings of property changes, raising PropertyChanged with the
 * calling member's name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.Toolkit.ViewModel
{
    public abstract class ViewModelBase : IViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When called from a property setter without an argument, the compiler supplies that
        /// property's name.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string callerPropertyName = "")
        {
            if (this.PropertyChanged == null)
            {
                return;
            }

            if (callerPropertyName.IsNullOrEmpty())
            {
                return;
            }

            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(callerPropertyName));
        }
    }
}

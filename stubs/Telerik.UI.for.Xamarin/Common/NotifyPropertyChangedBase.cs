// Stand-in for Telerik UI for Xamarin NotifyPropertyChangedBase: the INotifyPropertyChanged base of bindable models.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Telerik.XamarinForms.Common
{
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

// Stand-in for Telerik UI for Xamarin ValueChangedEventArgs<T>: the previous and new value of a changed control property.
using System;

namespace Telerik.XamarinForms.Common
{
    public class ValueChangedEventArgs<T> : EventArgs
    {
        public ValueChangedEventArgs(T previousValue, T newValue)
        {
            PreviousValue = previousValue;
            NewValue = newValue;
        }

        public T PreviousValue { get; }

        public T NewValue { get; }
    }
}

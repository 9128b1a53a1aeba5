// Stand-in for ComponentOne C1.WPF, written from the project's calls.
using System;

namespace C1.WPF
{
    /// <summary>
    /// Carries the new value of a changed property, e.g. IsDropDownOpen of C1DropDownButton.
    /// </summary>
    public class PropertyChangedEventArgs<T> : EventArgs
    {
        public PropertyChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }
}

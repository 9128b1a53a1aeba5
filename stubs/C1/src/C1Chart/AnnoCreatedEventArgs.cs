// Stand-in for ComponentOne C1.WPF (C1.WPF.C1Chart), written from the project's calls.
using System;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// The label element made for one axis annotation and the axis value it stands for.
    /// </summary>
    public class AnnoCreatedEventArgs : EventArgs
    {
        public AnnoCreatedEventArgs(object label, double value)
        {
            Label = label;
            Value = value;
        }

        public object Label { get; set; }

        public double Value { get; }
    }
}

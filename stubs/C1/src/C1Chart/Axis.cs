// Stand-in for ComponentOne C1.WPF (C1.WPF.C1Chart), written from the project's calls.
using System;
using System.Collections;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Keeps the settings of one chart axis. Min, Max and the units are NaN until set; Scale is
    /// the visible part of the range (1 = all of it) and Value the scroll position.
    /// </summary>
    public class Axis : Control
    {
        public event EventHandler<AnnoCreatedEventArgs> AnnoCreated;

        public AxisType AxisType { get; set; }

        public AxisPosition Position { get; set; }

        public object Title { get; set; }

        public bool IsDependent { get; set; }

        /// <summary>
        /// Maps a value of the axis this one depends on to the value shown on this axis.
        /// </summary>
        public Func<double, double> DependentAxisConverter { get; set; }

        public bool Reversed { get; set; }

        public double MajorUnit { get; set; } = double.NaN;

        public double MinorUnit { get; set; } = double.NaN;

        public double Min { get; set; } = double.NaN;

        public double Max { get; set; } = double.NaN;

        public bool AutoMin { get; set; } = true;

        public bool AutoMax { get; set; } = true;

        public double Scale { get; set; } = 1;

        public double Value { get; set; }

        public bool Visible { get; set; } = true;

        /// <summary>
        /// Items giving custom annotations: value from ItemsValueBinding, text from
        /// ItemsLabelBinding.
        /// </summary>
        public IEnumerable ItemsSource { get; set; }

        public Binding ItemsValueBinding { get; set; }

        public Binding ItemsLabelBinding { get; set; }

        public Line AxisLine { get; set; }

        /// <summary>
        /// Lets handlers restyle the label made for an annotation value.
        /// </summary>
        protected virtual void OnAnnoCreated(AnnoCreatedEventArgs e)
        {
            AnnoCreated?.Invoke(this, e);
        }
    }
}

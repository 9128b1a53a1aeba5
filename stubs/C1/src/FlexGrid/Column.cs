// Stand-in for ComponentOne C1.WPF (C1.WPF.FlexGrid), written from the project's calls.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// One grid column, showing one property of the items. Changing how it looks redraws the
    /// grid.
    /// </summary>
    public class Column
    {
        private bool _visible = true;
        private GridLength _width = GridLength.Auto;
        private IValueConverter _valueConverter;
        private string _header;
        private string _format;

        public int Index { get; internal set; }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; Grid?.InvalidateCells(); }
        }

        public GridLength Width
        {
            get { return _width; }
            set { _width = value; Grid?.InvalidateCells(); }
        }

        /// <summary>
        /// Turns the item's value into what the cell shows.
        /// </summary>
        public IValueConverter ValueConverter
        {
            get { return _valueConverter; }
            set { _valueConverter = value; Grid?.InvalidateCells(); }
        }

        public string Header
        {
            get { return _header; }
            set { _header = value; Grid?.InvalidateCells(); }
        }

        /// <summary>
        /// .NET format string for the shown value, e.g. "G".
        /// </summary>
        public string Format
        {
            get { return _format; }
            set { _format = value; Grid?.InvalidateCells(); }
        }

        /// <summary>
        /// The item property a column given in XAML shows (its path).
        /// </summary>
        public Binding Binding { get; set; }

        internal C1FlexGrid Grid { get; set; }

        /// <summary>
        /// The item property the column shows.
        /// </summary>
        internal PropertyDescriptor Property { get; set; }

        /// <summary>
        /// The raw value of this column for an item; a database null reads as null.
        /// </summary>
        internal object GetValue(object item)
        {
            PropertyDescriptor property = Property ?? (Binding == null || item == null ? null : TypeDescriptor.GetProperties(item)[Binding.Path.Path]);
            if (property == null || item == null)
                return null;
            object value = property.GetValue(item);
            return value is DBNull ? null : value;
        }
    }
}

// Stand-in for ComponentOne C1.WPF, written from the project's calls.
using System;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
    /// <summary>
    /// A button showing Header that opens Content in a drop-down (template in Themes/Generic.xaml).
    /// IsDropDownOpenChanged is raised on every open and close.
    /// </summary>
    public class C1DropDownButton : HeaderedContentControl
    {
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register(nameof(IsDropDownOpen), typeof(bool), typeof(C1DropDownButton),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsDropDownOpenChanged));

        static C1DropDownButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1DropDownButton), new FrameworkPropertyMetadata(typeof(C1DropDownButton)));
        }

        public event EventHandler<PropertyChangedEventArgs<bool>> IsDropDownOpenChanged;

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (C1DropDownButton)d;
            button.IsDropDownOpenChanged?.Invoke(button, new PropertyChangedEventArgs<bool>((bool)e.OldValue, (bool)e.NewValue));
        }
    }
}

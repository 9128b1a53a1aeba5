// Stand-in for ComponentOne C1.WPF (C1.WPF.Toolbar), written from the project's calls: the WPF
// Button does the work.
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.Toolbar
{
    /// <summary>
    /// A toolbar button. LabelTitle is shown as the content when no other content is given.
    /// </summary>
    public class C1ToolbarButton : Button
    {
        public static readonly DependencyProperty LabelTitleProperty =
            DependencyProperty.Register(nameof(LabelTitle), typeof(string), typeof(C1ToolbarButton),
                new PropertyMetadata(null, OnLabelTitleChanged));

        public string LabelTitle
        {
            get { return (string)GetValue(LabelTitleProperty); }
            set { SetValue(LabelTitleProperty, value); }
        }

        private static void OnLabelTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (C1ToolbarButton)d;
            if (button.Content == null || Equals(button.Content, e.OldValue))
            {
                button.Content = e.NewValue;
            }
        }
    }
}

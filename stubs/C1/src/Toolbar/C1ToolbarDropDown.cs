// Stand-in for ComponentOne C1.WPF (C1.WPF.Toolbar), written from the project's calls: an
// ItemsControl whose look (Themes/Toolbar.xaml) is a toggle button opening the items.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace C1.WPF.Toolbar
{
    /// <summary>
    /// A toolbar entry titled LabelTitle that drops its items (menu items) down; clicking one
    /// closes the drop-down.
    /// </summary>
    [TemplatePart(Name = "PART_Toggle", Type = typeof(ToggleButton))]
    public class C1ToolbarDropDown : ItemsControl
    {
        public static readonly DependencyProperty LabelTitleProperty =
            DependencyProperty.Register(nameof(LabelTitle), typeof(string), typeof(C1ToolbarDropDown));

        static C1ToolbarDropDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1ToolbarDropDown), new FrameworkPropertyMetadata(typeof(C1ToolbarDropDown)));
        }

        public C1ToolbarDropDown()
        {
            AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(Item_Click));
        }

        public string LabelTitle
        {
            get { return (string)GetValue(LabelTitleProperty); }
            set { SetValue(LabelTitleProperty, value); }
        }

        private void Item_Click(object sender, RoutedEventArgs e)
        {
            if (GetTemplateChild("PART_Toggle") is ToggleButton toggle)
                toggle.IsChecked = false;
        }
    }
}

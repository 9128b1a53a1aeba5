// Stand-in for ComponentOne C1.WPF (C1.WPF.Toolbar), written from the project's calls: a WPF
// RoutedUICommand does the work.
using System.Windows.Input;

namespace C1.WPF.Toolbar
{
    public class C1ToolbarCommand : RoutedUICommand
    {
    }
}

// Stand-in for ComponentOne C1.WPF (C1.WPF.Toolbar), written from the project's calls: the WPF
// ToolBar does the work.
using System.Windows.Controls;

namespace C1.WPF.Toolbar
{
    public class C1ToolbarStrip : ToolBar
    {
    }
}

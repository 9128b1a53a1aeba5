// Stand-in for ComponentOne C1.WPF, written from the project's calls: the WPF Menu does the work.
using System.Windows.Controls;

namespace C1.WPF
{
    public class C1Menu : Menu
    {
    }
}

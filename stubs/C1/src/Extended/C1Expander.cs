// Stand-in for ComponentOne C1.WPF (C1.WPF.Extended), written from the project's calls: the WPF
// Expander does the work.
using System.Windows.Controls;

namespace C1.WPF.Extended
{
    public class C1Expander : Expander
    {
    }
}

/*
 * Code-behind for a WPF user control whose layout lives in XAML; the constructor only builds that
 * markup.
 */
namespace GnssSpectraControls
{
    using SpectraInterfaces;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DoubleEnabledListBox.xaml
    /// </summary>
    public partial class DoubleEnabledListBox : UserControl
    {
        public DoubleEnabledListBox()
        {
            InitializeComponent();
        }
    }
}

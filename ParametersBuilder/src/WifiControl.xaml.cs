/*
 * Code-behind for a WPF user control; the constructor loads its XAML.
 */
using System.Windows.Controls;

namespace ParametersBuilder {
    public partial class WifiControl: UserControl {
        public WifiControl() {
            InitializeComponent();
        }
    }
}

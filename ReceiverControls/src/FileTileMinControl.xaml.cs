/*
 * Code-behind for a WPF user control whose constructor only loads the XAML layout, adding no
 * behavior.
 */
using System.Windows;
using System.Windows.Controls;
using SpectraInterfaces;

namespace ReceiverControls
{
    /// <summary>
    /// Interaction logic for FileTileMinControl.xaml
    /// </summary>
    public partial class FileTileMinControl : UserControl
    {
        public FileTileMinControl()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for an epoch measurement view: after building its XAML, it shows the clockOffsets
 * element only when the global Config reports Development mode and collapses it otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using Controllers;
using Gnss;

namespace ReceiverControls
{
    /// <summary>
    /// Interaction logic for MesurControl.xaml
    /// </summary>
    public partial class MesurControl : UserControl
    {
        public MesurControl()
        {
            InitializeComponent();
            clockOffsets.Visibility = Controllers.Config.Instance.Development ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The DataContext is expected to be an EpochInfo; any other value, including null,
            // ends the handler here.
            var curEpoch = DataContext as EpochInfo;
            if (curEpoch == null)
                return;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}

using System.Windows;
using System.Windows.Media;

namespace ReceiverControls
{
    /// <summary>
    /// Name and channel of the device in the DataContext (a receiver or a modem), with an icon.
    /// </summary>
    public partial class ModemHeadControl
    {
        public ModemHeadControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the neutral OEM icon.
        /// </summary>
        public void SetOemIcon()
        {
            icon.Source = (ImageSource)Resources["oemIcon"];
            icon.Visibility = Visibility.Visible;
        }
    }
}

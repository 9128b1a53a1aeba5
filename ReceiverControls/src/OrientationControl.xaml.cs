/*
 * Hosts the orientation view defined in XAML. The code-behind only builds that markup and declares
 * a private field typed as the receiver view model.
 */
using System.Windows.Controls;
using Controllers.Receiver;
#pragma warning disable
namespace ReceiverControls
{
    /// <summary>
    /// Interaction logic for OrientationControl.xaml
    /// </summary>
#pragma warning disable
    public partial class OrientationControl : UserControl
#pragma warning restore
    {
        private IGnssViewModel _curModel;

        /// <summary>
        /// Конструктор
        /// </summary>
        public OrientationControl()
        {
            InitializeComponent();
        }
    }
}

namespace ReceiverControls
{
    using System.Windows.Controls;

    /// <summary>
    /// Informational control for multiple antennas.
    /// </summary>
    public partial class MultiAntInfo : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MultiAntInfo"/> class.
        /// </summary>
        public MultiAntInfo()
        {
            // Must run first, since it builds the markup and assigns the named list, bl.
            this.InitializeComponent();
        }
    }
}

namespace ReceiverControls
{
    /// <summary>
    /// RAIM panel of SatControl, shown in development mode. Only loads the XAML.
    /// </summary>
    public partial class RaimData
    {
        public RaimData()
        {
            InitializeComponent();
        }
    }
}

namespace ReceiverControls
{
    /// <summary>
    /// Progress bar of the receiver workspace. Only loads the XAML.
    /// </summary>
    public partial class ProgressControl
    {
        public ProgressControl()
        {
            InitializeComponent();
        }
    }
}

namespace ReceiverControls
{
    /// <summary>
    /// Status line of the receiver workspace. Only loads the XAML.
    /// </summary>
    public partial class StatusControl
    {
        public StatusControl()
        {
            InitializeComponent();
        }
    }
}

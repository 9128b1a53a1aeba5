namespace ReceiverControls
{
    /// <summary>
    /// Content of the Output tile. Only loads the XAML.
    /// </summary>
    public partial class OutputControl
    {
        public OutputControl()
        {
            InitializeComponent();
        }
    }
}

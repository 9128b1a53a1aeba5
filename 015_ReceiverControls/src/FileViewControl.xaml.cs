namespace ReceiverControls
{
    /// <summary>
    /// Content of the Files tile. Only loads the XAML.
    /// </summary>
    public partial class FileViewControl
    {
        public FileViewControl()
        {
            InitializeComponent();
        }
    }
}

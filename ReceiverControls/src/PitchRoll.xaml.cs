namespace ReceiverControls
{
    /// <summary>
    /// Pitch and roll of an orientation (Gnss.IOrientationInfo) given as DataContext.
    /// </summary>
    public partial class PitchRoll
    {
        public PitchRoll()
        {
            InitializeComponent();
        }
    }
}

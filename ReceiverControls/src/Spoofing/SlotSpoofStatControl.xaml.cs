namespace ReceiverControls.Spoofing
{
    /// <summary>
    /// Cell content of a slot in a group row of the spoofing table (SpoofGroupCellFactory binds
    /// its DataContext to the slot's statistics). Only loads the XAML.
    /// </summary>
    public partial class SlotSpoofStatControl
    {
        public SlotSpoofStatControl()
        {
            InitializeComponent();
        }
    }
}

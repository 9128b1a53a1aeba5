/*
 * Gives the radio condition control a new ModemSpectrumParams as its data context before its
 * markup is loaded.
 */
namespace SpectraControls
{
	#region Using directives

	using ModemSpectraData;

	#endregion

	#region --- class RadioConditionControl ---

	public partial class RadioConditionControl
	{
        public RadioConditionControl()
        {
            DataContext = new ModemSpectrumParams();
            InitializeComponent();
        }
	}
	#endregion
}

using SpectraControls;

namespace ReceiverControls
{
    /// <summary>
    /// Content of the Spectrum tile. The collection toolbar and the plots share one view model,
    /// as ModemSpectraControl does for radio spectra.
    /// </summary>
    public partial class SpecControl
    {
        private readonly DynSpectraViewModel _specModel = new DynSpectraViewModel();

        public SpecControl()
        {
            InitializeComponent();
            _specModel.SpecContol = plots;
            collectSpec.SpecModel = _specModel;
        }
    }
}

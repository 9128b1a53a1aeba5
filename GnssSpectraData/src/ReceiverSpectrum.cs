using System.Collections.Generic;
using SpectraInterfaces;

namespace GnssSpectraData
{
	/// <summary>
	/// A whole GNSS spectrum capture as saved to a .spm file (JSON): receiver details,
	/// conditions and the band data, either as one list or as one list per antenna.
	/// </summary>
	public class ReceiverSpectrum : SpectrumInfoBase
	{
		private IReceiverSpectrumInfo _receiverInfo = new ReceiverSpectrumInfoBase();

		public ReceiverSpectrum()
		{
		}

		/// <summary>
		/// Starts as an empty ReceiverSpectrumInfoBase, which a JSON load fills in place.
		/// </summary>
		public virtual IReceiverSpectrumInfo receiver_info
		{
			get { return _receiverInfo; }
			set { _receiverInfo = value; }
		}

		public IEnumerable<SpectrumData> Spectrums { get; set; }

		public IEnumerable<IEnumerable<SpectrumData>> AntSpectra { get; set; }

		public SpectrumCondition conditions { get; set; }
	}
}

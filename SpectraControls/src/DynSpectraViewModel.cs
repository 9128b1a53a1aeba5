/*
 * Keeps per-antenna GNSS spectrum summaries up to date for a dynamic spectrum view, and stores
 * device data with saved spectra. InitAdditional passes conditions and devices to the dynamic
 * control and keeps the devices so that GetSpectrumToSave can attach them to the receiver info. On
 * each epoch, EpochUpdate turns satellite statuses into signal lists for each system and averages
 * them into summaries. It writes those summaries onto the matching bands of that antenna's
 * spectrum set, then fills each wide (complex) band with the summed satellite counts of its member
 * bands. Collection mode and the current antenna are kept both here and on the spectrum control.
 */
namespace SpectraControls
{
	#region Using directives

	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;

	using GnssSpectraData;

	using SpectraInterfaces;

	using Utilities;

	using GnssSpectraControls;

	using Gnss;

	using DorvoTor.Enums;

    #endregion

	#region --- class DynSpectraViewModel ---

	/// <summary>
	/// The dynamic spectra view model.
	/// </summary>
	public class DynSpectraViewModel : DynSpectraViewModelStatusable, IDynSpectraInterface
	{
        #region Fields

		/// <summary>
		/// Devices from the last InitAdditional call; GetSpectrumToSave copies them into the
		/// receiver info being saved.
		/// </summary>
		Device[] _devices;
		#endregion

		/// <summary>
        /// Gets FullDynSpecControl.
        /// </summary>
		public ISpectrumDynControl FullDynSpecControl
		{
			get
			{
				// Yields null when the current spectrum control does not implement
				// ISpectrumDynControl.
				return SpecContol as ISpectrumDynControl;
			}
        }

        /// <summary>
        /// Set only through SetCollectAnt, which also pushes the same value to the spectrum
        /// control.
        /// </summary>
        public Char CurAnt { get; private set; }

        #region Override DynSpectraViewModelBase abstract methods Implementations

        /// <summary>
        /// A deserialization failure is reported through SetMessage, which finishes the status with
        /// the error text, and the caller receives null.
        /// </summary>
        protected override ISpectrumInfo DeserializeReceiverSpectrumsJson(string filePath)
		{
			try
			{
				return ConvertUtils.JsonDeserializeFromFile(typeof(ReceiverSpectrumFull), filePath) as ReceiverSpectrumFull;
			}
			catch (Exception e)
			{
				this.SetMessage(e);
				return null;
			}
        }

        /// <summary>
        /// Only a ReceiverSpectrumInfo carries a device list; any other info type leaves the
        /// control and the stored devices unchanged.
        /// </summary>
        public override void InitAdditional(IReceiverSpectrumInfo spectraInfo, SpectrumCondition conditions, DateTime dateTime)
        {
			var info = spectraInfo as ReceiverSpectrumInfo;
						
            if (info != null)
            {
                InitAdditional(conditions, info.devices, dateTime);
            }
        }

        #endregion

    	public void InitAdditional(SpectrumCondition conditions, Device[] devices, DateTime date, string title = "GNSS Spectrum")
    	{
    		// Reached through FullDynSpecControl, so the spectrum control must implement
    		// ISpectrumDynControl when this is called.
    		FullDynSpecControl.InitAdditional(conditions, devices, date, title);
			
			_conditions = conditions;
    		_devices = devices;
    	}

        public override SpectrumInfoBase GetSpectrumToSave(IReceiverSpectrumInfo staticInfo, DateTime date, string title = "GNSS Spectrum")
        {
            // When the info is a ReceiverSpectrumInfo, the base result must be a ReceiverSpectrum,
            // because it is dereferenced below.
            var spectrum = base.GetSpectrumToSave(staticInfo, date, title) as ReceiverSpectrum;
            var info = staticInfo as ReceiverSpectrumInfo;

            if (info != null)
            {
                // Replaces the device list in the caller's info with the one from the last
                // InitAdditional, so the saved receiver info carries those devices.
                info.devices = _devices;
                spectrum.receiver_info = info;
            }

            return spectrum;
        }

        public void SetDate(DateTime date)
        {
            // The control type is checked here, and nothing happens when the control is not a
            // dynamic one.
            if (SpecContol is ISpectrumDynControl)
            {
                ((ISpectrumDynControl)SpecContol).SetDate(date);
            }
        }

        #region Epoch Updata

        /// <summary>
        /// The wide band name decides which membership test filters the spectra; a name matching
        /// none of W1, W2 or W3 returns null.
        /// </summary>
        IEnumerable<SpectrumData> GetWideBands(SpectrumData[] specData, string band)
        {
            IEnumerable<SpectrumData> wSpecs = null;

            if (SpectrumData.W1(band))
            {
                wSpecs = specData.Where(sp => SpectrumData.InW1Band(sp.BandToLower));
            }
            else if (SpectrumData.W2(band))
            {
                wSpecs = specData.Where(sp => SpectrumData.InW2Band(sp.BandToLower));
            }
            else if (SpectrumData.W3(band))
            {
                wSpecs = specData.Where(sp => SpectrumData.InW3Band(sp.BandToLower));
            }

            return wSpecs;
        }

        /// <summary>
        /// Returns the band-name prefix for a satellite system; GetSignalInfo matches it
        /// case-insensitively against the start of each spectrum band name.
        /// </summary>
        string GetBand(SatSystem sys)
        {
            switch (sys)
            {
                case SatSystem.NAVSTAR:
                    return "gps";
                case SatSystem.GLONASS:
                    return "gl";
                case SatSystem.GALILEO:
                    return "gal";
                case SatSystem.BEIDOU:
                    return "bei";
                case SatSystem.L_BAND:
                    return "lband";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Builds one signal list per SNR field, then assigns a summary to every band of antenna
        /// ant whose name begins with the system's prefix.
        /// </summary>
        void GetSignalInfo(IEnumerable<SatInfo> satStatuses, SatSystem sys, int ant)
        {
            var sigs = new List<SignalInfo>();
            var sigsP = new List<SignalInfo>();

            var sigs2 = new List<SignalInfo>();
            var sigsP2 = new List<SignalInfo>();
            var sigsP3 = new List<SignalInfo>();

            foreach (SatInfo s in satStatuses)
            {
                // A satellite without elevation data is skipped entirely, so every SignalInfo has
                // an elevation to average.
                if(s.Elev == DorvoTor.Messages.TelnerenMessageBin.NoSByteDataVal) continue;
                
				// Each SNR field goes to its own list, and Sn2 and Sn3 are tagged as P-code
				// signals; a field equal to the no-data marker adds nothing.
				if (s.Sn1 != DorvoTor.Messages.TelnerenMessageBin.NoDataByteVal)
				{
					sigs.Add(new SignalInfo(s.Sn1, s.Elev, sys));
				}

	    		if (s.Sn2 != DorvoTor.Messages.TelnerenMessageBin.NoDataByteVal)
				{
					sigsP.Add(new SignalInfo(s.Sn2, s.Elev, sys, SignalCode.P));
				}

	    		if (s.Sn3 != DorvoTor.Messages.TelnerenMessageBin.NoDataByteVal)
				{
					sigsP2.Add(new SignalInfo(s.Sn3, s.Elev, sys, SignalCode.P));
				}

	    		if (s.Sn4 != DorvoTor.Messages.TelnerenMessageBin.NoDataByteVal)
				{
					sigsP3.Add(new SignalInfo(s.Sn4, s.Elev, sys));
				}

	    		if (s.Sn5 != DorvoTor.Messages.TelnerenMessageBin.NoDataByteVal)
				{
					sigs2.Add(new SignalInfo(s.Sn5, s.Elev, sys));
				}
            }

            string band = GetBand(sys);

            var epochSignalSummary = new SpectrumSummary();
            var esp1 = new EpochSignalSummary();
            var esp2 = new EpochSignalSummary();
            var esp3 = new EpochSignalSummary();
            // An antenna index past the loaded antenna spectra leaves all summaries unchanged.
            if (_antSpecs.Length <= ant) return;
            foreach (SpectrumDataWrapper specData in _antSpecs[ant].SpectrumData.Where(d => d.BandToLower.StartsWith(band, true, CultureInfo.InvariantCulture))) 
			{
				esp1 = GetEpochSignalSummary(sigs);
                esp2 = GetEpochSignalSummary(sigsP);
                
				// SlotForBand picks the SNR list that describes this band: slot 0 uses Sn1, 1 uses
				// Sn2, 2 uses Sn3, 3 uses Sn4 and 4 uses Sn5.
				switch (specData.SlotForBand)
				{
					case 0: esp3 = esp1; break;
				    case 1: esp3 = esp2; break;
				    case 2: esp3 = GetEpochSignalSummary(sigsP2); break;
				    case 3: esp3 = GetEpochSignalSummary(sigsP3); break;
				    case 4: esp3 = GetEpochSignalSummary(sigs2); break;
				}
				
				// Two-signal bands carry both the Sn1 summary and the P-code Sn2 summary; an empty
				// list gives null from GetEpochSignalSummary, and that null is replaced by an
				// empty summary.
				if (specData.Is2SignalBand)
				{
		    		epochSignalSummary = new SpectrumSummary() {signal_summary = esp1 ?? new EpochSignalSummary(), signal_summary_p = esp2 ?? new EpochSignalSummary()};
				}
				else
				{
			    	epochSignalSummary = new SpectrumSummary() { signal_summary = esp3 ?? new EpochSignalSummary() };
				}

    			specData.CashEpochInfo();
				specData.Summary = epochSignalSummary;
            }
        }

        /// <summary>
        /// Wide bands are handled last because their counts are sums of the per-system summaries
        /// just written; ant is an index into the loaded antenna spectra, not an antenna letter.
        /// </summary>
        public void EpochUpdate(AntSatellites sat, int ant = 0)
        {
			GetSignalInfo(sat.gps, SatSystem.NAVSTAR, ant);
            GetSignalInfo(sat.glo, SatSystem.GLONASS, ant);
            GetSignalInfo(sat.gal, SatSystem.GALILEO, ant);
            GetSignalInfo(sat.compass, SatSystem.BEIDOU, ant);
            GetWideSignalInfo(ant);
        }

        /// <summary>
        /// For each complex band, sums sat_count over the member bands that have a summary, with no
        /// averages set. Example: member counts 8 and 5 give a wide summary with sat_count 13.
        /// </summary>
        void GetWideSignalInfo(int ant)
        { 
            var epochSignalSummary = new SpectrumSummary();
            if (_antSpecs.Length <= ant) return;
            SpectrumDataWrapper[] specs = _antSpecs[ant].SpectrumData;

            foreach (SpectrumDataWrapper specData in specs.Where(d => d.IsComplexBand))
            {
                IEnumerable<SpectrumData> wSpecs = GetWideBands(specs, specData.Band);
                // An unrecognized wide band name ends the whole method, so any later complex bands
                // keep their previous summaries.
                if (wSpecs == null) return;
                EpochSignalSummary esp = new EpochSignalSummary();
                foreach (var spD in wSpecs.Where(sp => sp.Summary != null && sp.Summary.signal_summary != null))
                {
                    esp.sat_count += spD.Summary.signal_summary.sat_count;
                }
                epochSignalSummary = new SpectrumSummary() {signal_summary = esp ?? new EpochSignalSummary() };
                

                specData.CashEpochInfo();
                specData.Summary = epochSignalSummary;
            }
        }

        /// <summary>
        /// Antenna indices follow the dictionary's enumeration order: the first value updates
        /// antenna 0, the second antenna 1, and so on.
        /// </summary>
        public void EpochUpdate(Dictionary<char, AntSatellites> mulltiSatellites)
        {
            int ant = 0;
            foreach (AntSatellites sat in mulltiSatellites.Values)
            {
                EpochUpdate(sat, ant);
                ant++;
            }
        }

        /// <summary>
        /// Returns null for an empty list, and callers turn that into an empty summary. GetSnLoss
        /// runs on each signal first so SnLoss is set before averaging. Example: Sn 40 and 45 at
        /// elevations 30 and 60 give sat_count 2, av_sn 42.5 and av_el 45.
        /// </summary>
        static EpochSignalSummary GetEpochSignalSummary(ICollection<SignalInfo> signals)
        {
            if (signals == null) throw new ArgumentNullException("signals");
            if (signals.Count == 0) return null;
            foreach (var sn in signals)
            {
                sn.GetSnLoss();
            }
            return new EpochSignalSummary()
            {
                sat_count = signals.Count,
                av_sn = Math.Round(signals.Average(sn => sn.Sn), 2),
                av_el = Math.Round(signals.Average(sn => sn.El), 2),
                av_sn_loss = Math.Round(signals.Average(sn => sn.SnLoss), 2)
            };
        }
        #endregion

        /// <summary>
        /// Stores the mode both here and on the spectrum control so the two agree.
        /// </summary>
        public void SetCollectMode(CollectBandMode m)
        {
            CollectMode = m;
            SpecContol.CollectMode = m;
        }

        public void SetCollectAnt(Char a)
        {
            CurAnt = a;
            SpecContol.CurAnt = a;
        }
	}
	#endregion
}

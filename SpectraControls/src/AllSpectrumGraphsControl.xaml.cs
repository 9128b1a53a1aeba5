/*
 * Wraps a plot control and an additional-info control behind the spectrum display interfaces, and
 * passes nearly every call on to the plot control. Title, date and status calls go to the info
 * control instead. Initialising with spectrum data sends the same array to the plots and to the
 * statistics panel. A full receiver spectrum also fills the date, status and title. FileLoaded
 * picks between these paths by the runtime type of the loaded spectrum. Display toggles, filters,
 * harmonics, band selection, saving and adding points in dynamic mode go straight through, so
 * their behaviour and threading come from the plot control.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GnssSpectraControls;
using GnssSpectraData;
using DorvoTor;
using SpectraInterfaces;
using Utilities;

namespace SpectraControls
{
	/// <summary>
	/// Interaction logic for AllSpectrumGraphsControl.xaml
	/// </summary>
	public partial class AllSpectrumGraphsControl : UserControl, ISpectrumDynControl, IFilter, ISpectrumBandsControl
	{
		/// <summary>
		/// This control keeps no copy of this state; reads and writes go to the plot control, so a
		/// read right after a write returns whatever the plot control stored.
		/// </summary>
		public SpectraInterfaces.CollectBandMode CollectMode 
		{
			get
			{
				return plotControl.CollectMode;
			}
			set
			{
				plotControl.CollectMode = value;
			}
		}

		public int NOut
		{
			get
			{
				return plotControl.NOut;
			}
			set
			{
				plotControl.NOut = value;
			}
		}

		/// <summary>
		/// Returns the plot control's own collection, so anyone observing it sees the changes the
		/// plot control makes.
		/// </summary>
		public ObservableCollection<char> Antennas
		{
			get
			{
				return plotControl.Antennas;
			}
		}

		/// <summary>
		/// Read-only here; the selected antenna is changed through CurAnt.
		/// </summary>
		public char Antenna
		{
			get
			{
				return plotControl.Antenna;
			}

		}

		public char CurAnt
		{
			get
			{
				return plotControl.CurAnt;
			}
			set
			{
				plotControl.CurAnt = value;
			}
		}

	
		public AllSpectrumGraphsControl()
		{
			this.InitializeComponent();

			// A local null DataContext stops the parent's DataContext from flowing into the child
			// controls, whose panels are given their data contexts explicitly.
			this.DataContext = null;
        }
		
		#region ISpectrumControl Members

		public void SetTitle(string title)
		{
			addControl.SetTitle(title);
		}

		public void SetDate(DateTime date)
		{
			addControl.SetDate(date);
		}

		public void SetStatus(SpectrumCondition spectrumConditions, Device[] devices)
		{
			addControl.SetStatus(spectrumConditions, devices);
		}

		public void ClearStatus()
		{
			addControl.ClearStatus();
		}

		public void InitStat(SpectrumData[] spectrumData)
		{
			addControl.InitStat(spectrumData);
		}
        
		/// <summary>
		/// The plots are built first, then the statistics panel is bound to the same array; ant
		/// defaults to 0.
		/// </summary>
		public void Init(SpectrumData[] spectrumData, int nAver, int ant = 0)
		{
			this.plotControl.Init(spectrumData, nAver, ant);
			InitStat(spectrumData);
		}



        public void InitDyn(SpectrumData[] spectrumData, int nAver, int ant = 0)
        {
            this.plotControl.InitDyn(spectrumData, nAver, ant);
            InitStat(spectrumData);
        }

        /// <summary>
        /// These interface versions take no antenna argument, so callers going through
        /// ISpectrumBandsControl always get antenna 0.
        /// </summary>
        void ISpectrumBandsControl.Init(SpectrumData[] spectrumData, int nAver) => Init(spectrumData, nAver);

        void ISpectrumBandsControl.InitDyn(SpectrumData[] spectrumData, int nAver) => InitDyn(spectrumData, nAver);


		/// <summary>
		/// A null argument throws. If receiver_info is not a ReceiverSpectrumInfo, the status panel
		/// gets an empty device array.
		/// </summary>
		public void Init(ReceiverSpectrumFull receiverSpectrum)
		{
			if (receiverSpectrum == null)
				throw new ArgumentNullException();

            var devices = new Device[0];

            var rep = receiverSpectrum.receiver_info as ReceiverSpectrumInfo;
            if (rep != null)
                devices = rep.devices;

            InitAdditional(receiverSpectrum.conditions, devices, receiverSpectrum.date, receiverSpectrum.title);
        }

        /// <summary>
        /// SetDate and SetStatus both make the status panel visible; the title defaults to "GNSS
        /// spectrum" when it is not given.
        /// </summary>
        public void InitAdditional(SpectrumCondition conditions, Device[] devices,
            DateTime date, string title = "GNSS spectrum")
        {
            SetDate(date);
            SetStatus(conditions, devices);
            SetTitle(title);
        }

        #endregion

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{

		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
		}

        /// <summary>
        /// Awaiting the plot control means the caller resumes only after it has handled the points;
        /// isCompleted is passed through unchanged.
        /// </summary>
        public async Task AddPointsDyn(SpectrumDataWrapper[] spectrumData, List<SpectrumPoint>[] tmpPoints, bool isCompleted = false)
        {
            await plotControl.AddPointsDyn(spectrumData, tmpPoints, isCompleted);

        }

        public void AddWideRanges(SpectrumDataWrapper[] spectrumData, Dictionary<string, List<SpectrumPoint>> tmpPointsToPaste)
        {
            plotControl.AddWideRanges(spectrumData, tmpPointsToPaste);
        }

        public void SetMax()
		{
			plotControl.SetMax();

		}

        public async Task SelectItemAsync(string item, string tag = "")
        {
            await plotControl.SelectItemAsync(item, tag);
        }

        public async Task UpdateBandAsync(string band)
        {
            await plotControl.UpdateBandAsync(band);
        }

		public void SetMax(string band)
		{
			plotControl.SetMax(band);

		}

		public void SelectAjmPlot(int selectedIndex)
		{
			plotControl.SelectAjmPlot(selectedIndex);

		}

        public void SetNotAvailable(string b)
        {
            plotControl.SetNotAvailable(b);
        }

		public void SetNotEmpty(string b, bool isNotEmpty)
		{
			plotControl.SetNotEmpty(b, isNotEmpty);
		}

		public void SetPath(string b, string path)
		{
			plotControl.SetPath(b, path);
		}

        /// <summary>
        /// Band files loaded this way are always shown for antenna 0.
        /// </summary>
        public void FileLoaded(ReceiverSpectrumBands receiverSpectrum, string folderPath)
        {
            plotControl.ShowPlots(receiverSpectrum, folderPath, 0);
        }


        /// <summary>
        /// A full receiver spectrum fills the info panels and then initialises the plots from it.
        /// Any other type goes to ShowPlots and leaves the title, date and status as they were.
        /// </summary>
        public void FileLoaded(SpectrumInfoBase receiverSpectrum)
        {
            var rsf = receiverSpectrum as ReceiverSpectrumFull;
            if (rsf != null)
            {
                Init(rsf);
                plotControl.Init(rsf);
                return;

            }
            plotControl.ShowPlots(receiverSpectrum);

        }

		/// <summary>
		/// antCount, agcVis and isNewSpectrum go unchanged to the plot control, which sets up the
		/// antenna choices.
		/// </summary>
		public void InitAnts(int antCount, bool agcVis, bool isNewSpectrum)
		{
			plotControl.InitAnts(antCount, agcVis, isNewSpectrum);

		}

		public void ShowPlots(SpectraInterfaces.SpectrumInfoBase receiverSpectrums)
		{
			plotControl.ShowPlots(receiverSpectrums);
		}
        public void ShowPlots(ReceiverSpectrumBands receiverSpectrum, string folderPath, int ant = 0)
		{
            plotControl.ShowPlots(receiverSpectrum, folderPath, ant);
		}

		public void SelectBand(string band)
		{
			plotControl.SelectBand(band);
		}

		public void UpdateBand(string b)
		{
			plotControl.UpdateBand(b);

		}

        public async Task SavePlotsAsync(string path, string header)
        {
            await plotControl.SavePlotsAsync(path, header);

        }

		public void InitByBands(SpectrumParams spectrumParams)
		{
			plotControl.InitByBands(spectrumParams);

		}

        public async Task Complete()
        {
            await plotControl.Complete();

        }
		
		public void SavePlots(string path, string header)
		{
			plotControl.SavePlots(path, header);
		}

		public void Clear()
		{
			plotControl.Clear();
		}

		public void AddHarmonic(DoubleOption harmonic)
		{
			plotControl.AddHarmonic(harmonic);

		}


		public void InitHarmonics(DoubleOption[] harmonics)
		{
			plotControl.InitHarmonics(harmonics);

		}

		#region ISpectrumPlotControl
		public void ShowAgc(bool visibility)
		{
				plotControl.ShowAgc(visibility);
		}

		public void ShowFilt(bool visibility)
		{
				plotControl.ShowFilt(visibility);
		}

		public void ShowAjm(bool visibility)
		{
				plotControl.ShowAjm(visibility);
		}

		public void ShowMid(bool visibility)
		{
				plotControl.ShowMid(visibility);
		}

		public void ShowHarm(bool visibility)
		{
				plotControl.ShowHarm(visibility);
		}

		#endregion

        #region ISpectrumDynControl
		/// <summary>
		/// The fix flag and the min and max bounds are passed to the plot control as they are.
		/// </summary>
		public void FixYAxis(bool fix, int min, int max)
        {
            plotControl.FixYAxis(fix, min, max);
            
        }
		#endregion

		#region IFilter
		/// <summary>
		/// The mode and resolution are applied by the plot control; ClearFilters removes them there
		/// as well.
		/// </summary>
		public void ApplyFilter(SpectrumMode mode, int resolution)
		{
			plotControl.ApplyFilter(mode, resolution);
			
		}

		public void ClearFilters()
		{
			plotControl.ClearFilters();
		}
		#endregion

		public void ShowCalibTip()
		{
			plotControl.ShowCalibTip();
		}
    }
}

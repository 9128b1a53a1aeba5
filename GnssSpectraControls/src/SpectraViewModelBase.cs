/*
 * Abstract view-model base that passes plot operations (save, clear, filter) on to an attached
 * spectrum control, and navigation calls on to an optional SpectrumsNavigation over the spectra in
 * SpectrumFolder. The navigation wrappers tolerate a null navigator: loads do nothing, Count and
 * CurrentNumber return 0, and IsFirst and IsLast return false. ClearAll drops the navigator but
 * keeps its position in _cashCurrent. SetNewCashNavigation later rebuilds the navigator for
 * SpectrumFolder and restores that position. SpectrumFolder must be set first, for example by
 * CreateSpectrFolder.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using AuxControls;
using GnssSpectraData;
using SpectraInterfaces;
using Utilities;

namespace GnssSpectraControls
{
	public abstract class SpectraViewModelBase : ISpectrumPlotControlBase, IFilter, IFileLoader, INavigatable, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler? PropertyChanged;

		/// <summary>
		/// Default block size of 2 points, passed to the control each time the filter is applied.
		/// </summary>
		private int _filterResolution = 2;

		private SpectrumMode _filterMode;

		/// <summary>
		/// Points per block of the filter; setting it (or FilterMode) filters the plots.
		/// </summary>
		public int FilterResolution
		{
			get => _filterResolution;
			set
			{
				_filterResolution = value;
				ApplyFilter();
			}
		}


		/// <summary>
		/// Static, so it is shared by every instance; it starts at the user's Pictures folder and
		/// becomes the directory of the last saved plot.
		/// </summary>
		public static string? LastPathFolder { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);


		/// <summary>
		/// -1 means no remembered position; SetNewCashNavigation treats any negative value as a
		/// request to open the last spectrum.
		/// </summary>
		private int _cashCurrent = -1;

		private SpectrumsNavigation? _navigation;

		/// <summary>
		/// Field initializers run per instance, so each new view model takes whatever
		/// LastPathFolder holds when it is constructed.
		/// </summary>
		private SpectrumInitParams _initParams = new SpectrumInitParams { PdfPath = LastPathFolder };


		protected SpectraViewModelBase()
		{ }

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}


		public ISpectrumControl? SpecContol { get; set; }


		public string? FileName { get; set; }

		public string? SpectrumFolder { get; set; }



		public string? FilePath { get; protected set; }

		public string? SpectrumDataFolder { get; protected set; }


		public SpectrumMode FilterMode
		{
			get => _filterMode;
			set
			{
				_filterMode = value;
				ApplyFilter();
			}
		}

		public SpectrumsNavigation? Navigation
		{
			get => _navigation;
			set
			{
				_navigation = value;
				RaisePropertyChanged(nameof(Navigation));
			}
		}

		public SpectrumInitParams InitParams
		{
			get => _initParams;

			set
			{
				_initParams = value;
				RaisePropertyChanged(nameof(InitParams));
			}
		}

		public virtual void SavePlots(string path, string header)
		{
			((ISpectrumPlotControlBase)SpecContol!).SavePlots(path, header);
			// Runs only after the control's save returns, so a save that throws leaves the
			// previous folder in place.
			LastPathFolder = Path.GetDirectoryName(path);
		}

		public virtual void Clear()
		{
			((ISpectrumPlotControlBase?)SpecContol)?.Clear();
		}

		public void ApplyFilter(SpectrumMode mode, int resolution)
		{
			// SpecContol must be attached before this runs, and that includes calls made through
			// the FilterMode and FilterResolution setters.
			SpecContol!.ApplyFilter(mode, resolution);
		}

		public void ClearFilters()
		{
			SpecContol?.ClearFilters();
		}

		public abstract void LoadFromFile(string filePath);

		public abstract ISpectrumInfo? LoadSpectrumFromFile(string filePath);



		public void Load(int number)
		{
			if (Navigation == null)
				return;

			Navigation.Load(number);
		}


		public void LoadFirst()
		{
			if (Navigation == null)
				return;

			Navigation.LoadFirst();
		}

		public void LoadLast()
		{
			if (Navigation == null)
				return;

			Navigation.LoadLast();
		}

		public void LoadNext()
		{
			if (Navigation == null)
				return;

			Navigation.LoadNext();
		}


		public void LoadPrevious()
		{
			if (Navigation == null)
				return;

			Navigation.LoadPrevious();
		}

		public bool IsLast()
		{
			return Navigation is { } && Navigation.IsLast();
		}


		public bool IsFirst()
		{
			return Navigation is { } && Navigation.IsFirst();
		}

		/// <summary>
		/// Forgets the position saved by ClearAll, so the next SetNewCashNavigation opens the last
		/// spectrum when no navigator exists.
		/// </summary>
		public void ClearNavCash()
		{
			_cashCurrent = -1;
		}

		public int Count()
		{
			if (Navigation == null)
				return 0;

			return Navigation.Count();
		}


		public int CurrentNumber()
		{
			if (Navigation == null)
				return 0;

			return Navigation.CurrentNumber();
		}

		public void SetNewCashNavigation()
		{
			if (string.IsNullOrEmpty(SpectrumFolder))
				return;

			Clear();

			// Takes the position from the live navigator when there is one, otherwise from the
			// value ClearAll saved.
			int current = (Navigation != null) ? Navigation.CurrentNumber() : _cashCurrent;
			bool first = (Navigation != null) && Navigation.IsFirst();
			bool last = (Navigation != null) && Navigation.IsLast();

			Navigation = new SpectrumsNavigation(this, SpectrumFolder);

			// Last takes precedence over first; otherwise the old number is reloaded. For example,
			// after ClearAll saved position 3, which was neither first nor last, the new navigator
			// loads 3.
			if (last || current < 0)
			{
				Navigation.LoadLast();
				return;
			}
			else if (first)
			{
				Navigation.LoadFirst();
				return;
			}

			Navigation.Load(current);
		}


		public virtual void ClearAll()
		{
			Clear();

			if (Navigation != null)
			{
				// Saved before the navigator is dropped so a later rebuild can return to the same
				// spectrum.
				_cashCurrent = Navigation.CurrentNumber();
				Navigation      = null;
			}
		}

		public virtual void UnloadAll()
		{
			Clear();
		}

		internal void ApplyFilter()
		{
			ApplyFilter(FilterMode, FilterResolution);
		}

		public virtual SpectrumInfoBase GetSpectrumToSave(IReceiverSpectrumInfo staticInfo, DateTime date, string? title = "GNSS Spectrum")
		{
			// Returns an empty ReceiverSpectrum regardless of the arguments; overrides supply the
			// content.
			return new ReceiverSpectrum();
		}

		public virtual SpectrumInfoBase? CashToFile(string cashName, ReceiverSpectrumInfoBase staticInfo, DateTime date, string? title = "GNSS Spectrum")
		{
			// A null or empty name writes nothing and returns null.
			if (string.IsNullOrEmpty(cashName))
				return null;

			var spectrum = GetSpectrumToSave(staticInfo, date, title);
			// SpectrumFolder must already be set, or Path.Combine throws.
			spectrum.JsonSerializeToFile(Path.Combine(SpectrumFolder!, cashName));

			return spectrum;
		}

		public virtual void CashToFile(string cashName, ReceiverSpectrum spectrum)
		{
			spectrum.JsonSerializeToFile(Path.Combine(SpectrumFolder!, cashName));
		}


		public virtual Task Complete()
		{
			// Returns an already completed task, so awaiting the base version finishes at once.
			return Task.FromResult<object?>(null);
		}


		public string GetSaveToName()
		{
			if (Navigation == null)
				return FileName!;


			string path = Navigation.CurrentPath();

			string name = string.Empty;

			if (!string.IsNullOrEmpty(path))
			{
				name = Path.GetFileNameWithoutExtension(path);
			}

			// The result is the first four characters of the folder name, an underscore, and the
			// current file name without its extension. For example, folder ABCDxyz and file
			// s01.json give ABCD_s01. Shorter folder names are used whole.
			string folderName = Path.GetFileName(SpectrumFolder!);
			string root = folderName;

			if (folderName is { Length: >= 4 })
			{
				root = folderName.Substring(0, 4);
			}

			return string.Format(CultureInfo.InvariantCulture, "{0}_{1}", root, name);


		}


		public void CreateSpectrFolder(string rootFolder, string? name, string id)
		{
			// A null or empty name falls back to id; the directory is created only if it is
			// missing, and SpectrumFolder is set either way.
			string folderName = string.IsNullOrEmpty(name) ? id : name;

			string cashFolder = Path.Combine(rootFolder, folderName);

			if (Directory.Exists(cashFolder) == false)
				Directory.CreateDirectory(cashFolder);

			SpectrumFolder = cashFolder;
		}
	}
}

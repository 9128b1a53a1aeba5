/*
 * Takes batches of modem spectrum points through a Dataflow action block, builds sweeps on the
 * dynamic spectrum control and keeps a running mean and maximum for each frequency. A batch whose
 * first point lies within 1 of the minimum frequency starts a new sweep. The sweep already on the
 * control is folded into the mean and max lists before the control is cleared. InitDyn resets the
 * pass count and the lists and creates the block, so it must run before data is posted.
 * InitParamsDyn supplies the minimum frequency, and saving or loading moves the points, mean, max
 * and settings to and from JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Utilities;
using GnssSpectraControls;
using ModemSpectraData;
using SpectraInterfaces;
using System.IO;

namespace SpectraControls
{
	public class DynRadioSpectraViewModel : SpectraViewModelBase, IDynSpectraInterface
	{
		private List<ModemSpectrum> _maxSpectrum = new List<ModemSpectrum>();
		private List<ModemSpectrum> _meanSpectrum = new List<ModemSpectrum>();
		private ModemSpectrumParams _radioParams;
		private bool _incorrectLast;
		private int _pass;
		private bool _isAvail = true;
		private ModemSpectrum _last;

		public bool IsAvail
		{
			get { return _isAvail; }
			set
			{
				_isAvail = value;
				RaisePropertyChanged("IsAvail");
			}
		}

		public ITargetBlock<ISpectrumValue[]> SpecAction { get; set; }
		public IRadioSpectrumDynControl DynSpecControl
		{
			// Null when the spectrum control does not implement the dynamic interface, so every
			// member below depends on that control.
			get { return SpecContol as IRadioSpectrumDynControl; }
		}

		public override void LoadFromFile(string filePath)
		{
			var radioSpectra = LoadSpectrumFromFile(filePath);
			if (radioSpectra == null) return;
			CompeteLoading(radioSpectra as SpectrumInfoBase, filePath);
		}

		protected void CompeteLoading(SpectrumInfoBase receiverSpectra, string filePath)
		{
			FileName = Path.GetFileNameWithoutExtension(filePath);
			FilePath = filePath;
			FileLoaded(receiverSpectra);
		}

        public virtual void FileLoaded(SpectrumInfoBase receiverSpectrum)
        {
            DynSpecControl.FileLoaded(receiverSpectrum);
        }

        /// <summary>
        /// Инициализация для динамического спектра - целевого блока
		/// </summary>
        /// <param name="nAver">Число усреднений</param>
        public void InitDyn(ISpectrumParams spectrumParams = null, int nAver = 10)
		{
			_pass = 0;
            _maxSpectrum = new List<ModemSpectrum>();
            _meanSpectrum = new List<ModemSpectrum>();
            // The block handles posted batches one at a time by default; a point that is not a
            // ModemSpectrum makes the cast throw inside the block.
            SpecAction = new ActionBlock<ISpectrumValue[]>(x =>
                SpectrumUpdate(x.Cast<ModemSpectrum>().ToArray()));
            DynSpecControl.InitDyn();
		}

		public void InitParamsDyn(ISpectrumParams spectrumParams)
		{
			// A parameters object of another type leaves this null, and SpectrumUpdate then uses 0
			// as the minimum frequency.
			_radioParams = spectrumParams as ModemSpectrumParams;
			DynSpecControl.InitParam(_radioParams);
		}

		private void AddToCharts(ModemSpectrum[] values)
		{
			try
			{
				// Runs before the control is cleared, so SpectrumData still holds the sweep that
				// just ended: the first finished sweep seeds both lists with copies of its points,
				// and later sweeps update them.
				if (_meanSpectrum.Count == 0)
					InitMaxMeanPlots();
				else
					UpdateMaxMeanPlots(_pass);
				DynSpecControl.UpdateMaxMeanPlots(_maxSpectrum, _meanSpectrum);
			}
			catch (Exception e)
			{
			}
		}

		private void InitMaxMeanPlots()
		{
			foreach (var specPoint in DynSpecControl.SpectrumData)
			{
				_meanSpectrum.Add(new ModemSpectrum { CurFrq = specPoint.CurFrq, CurAmp = specPoint.CurAmp });
				_maxSpectrum.Add(new ModemSpectrum { CurFrq = specPoint.CurFrq, CurAmp = specPoint.CurAmp });
			}
		}

		private void UpdateMaxMeanPlots(int aver)
		{
			foreach (var specPoint in DynSpecControl.SpectrumData)
			{
				var point = specPoint;
				// Points are matched by exact frequency, so a frequency missing from the seeding
				// sweep never enters the mean or max.
				foreach (
					var meanSp in
						_meanSpectrum.Where(sp => sp.CurFrq == point.CurFrq))
					meanSp.CurAmp = ((meanSp.CurAmp * (aver - 1)) + point.CurAmp) / aver;
				foreach (
					var maxPoint in
						_maxSpectrum
							.Where(sp => sp.CurFrq == point.CurFrq)
							.Where(maxPoint => maxPoint.CurAmp < point.CurAmp)
						)
					maxPoint.CurAmp = point.CurAmp;
			}
		}

		public void SpectrumUpdate(ModemSpectrum[] values)
		{
			if (values == null || values.Length == 0) return;
			var first = values.First();
			if (first == null) return;
			int minFreq = 0;
			if (_radioParams != null) minFreq = _radioParams.MinFreq;
			// With a minimum of 100, a first point at 101 or 99 still counts as a sweep start.
			var newFirst = (Math.Abs(first.CurFrq - minFreq) <= 1);
			var anyMin = values.Any(sp => Math.Abs(sp.CurFrq - minFreq) <= 1);
			if (newFirst)
			{
				if (_pass > 0)
				{
					AddToCharts(values);
				}
				DynSpecControl.ClearSpectrumPoints();
				DynSpecControl.AddSpecPoints(values);
				_pass++;
			}
			else if (!anyMin)
			{
				// A batch with no minimum-frequency point extends the current sweep.
				DynSpecControl.AddSpecPoints(values);
			}
			else
			{
				// A minimum-frequency point that is not first drops the batch and makes LastFreq
				// report true once.
				_incorrectLast = true;	
			}
			_last = values.LastOrDefault();
        }

		internal void ShowMax(bool check)
		{
			DynSpecControl.ShowMax(check);
		}

		internal void ShowMean(bool check)
		{
			DynSpecControl.ShowMean(check);
		}

		private bool LastFreq()
		{
			if (_incorrectLast)
			{
				_incorrectLast = false;
				return true;
			}
			// Otherwise the sweep is finished when the last received point reaches the maximum
			// frequency.
			return (_last != null && _radioParams != null && (_last.CurFrq >= _radioParams.MaxFreq));
		}

		/// <summary>
		/// Формирует спектр приемника (полученный с устройства) для сохранения
		/// </summary>
		public override SpectrumInfoBase GetSpectrumToSave(IReceiverSpectrumInfo staticInfo, DateTime date, string title = "Radio spectrum")
		{
			// The start date comes from the control and the end date from the caller.
			var receiverSpectra = new ReceiverRadioSpectrum
			{
				title = "Radio spectrum",
				date = DynSpecControl.StartDate,
				EndDate = date,
				Spectrums = DynSpecControl.SpectrumData.Cast<ModemSpectrum>().ToArray(),
				MaxSpectrum = _maxSpectrum.ToArray(),
				MeanSpectrum = _meanSpectrum.ToArray(),
				Settings = _radioParams,
			};
			return receiverSpectra;
		}

		public override ISpectrumInfo LoadSpectrumFromFile(string filePath)
		{
			var receiverSpectra = ConvertUtils.JsonDeserializeFromFile(typeof(ReceiverRadioSpectrum), filePath) as ReceiverRadioSpectrum;
			if (receiverSpectra == null) return null;
			// A non-empty LastSpectrum in the file replaces Spectrums as the points to show.
			if (receiverSpectra != null && receiverSpectra.LastSpectrum != null && receiverSpectra.LastSpectrum.Length > 0)
				receiverSpectra.Spectrums = receiverSpectra.LastSpectrum;
			return receiverSpectra;
		}

		public override async Task Complete()
		{
			// Finishes only when the action block created by InitDyn completes.
			await SpecAction.Completion;
		}
	}
}

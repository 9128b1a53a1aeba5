/*
 * Collects a GNSS spectrum from a receiver through a dataflow pipeline. LinkBlock wires a
 * TransformBlock to the session's "sP" messages, and each message is decoded into one spectrum
 * value per entry. Init runs the base initialisation and then orders the spectrum messages.
 * StartSpec must run before messages flow, because it creates the list that CollectSpecValue
 * appends to. Completion is judged by comparing the last frequency number received with
 * SpectrumParams.LastNum, which every message updates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NetInterfaces;
using SpectraInterfaces;
using System;
using System.Threading.Tasks.Dataflow;
using Gnss;
using GnssSpectraData;
using DorvoTor;
using DorvoTor.Interfaces;
using DorvoTor.Messages;
using LocalResources.Properties;
using Utilities;
using SpectrumValue = SpectraInterfaces.SpectrumValue;

namespace Controllers.Receiver
{
	public class RcSpectrum : SpectrumBase
	{
		private bool _specConditions;
		private List<ISpectrumValue> _spectra;
		private int _nOut;
		private int _frqStep;
		protected CollectMode CollectMode;

		public IEnumerable<RcCommunInerface> Devices { get; private set; }

		public SpectrumCondition Condition { get; private set; }

		public SpectrumStatistic[][] AntStatistic { get; private set; }
		

		public virtual int NOut
		{
			get { return _nOut; }
			set
			{
				_nOut = value;
				RaisePropertyChanged(nameof(NOut));
			}
		}

		public virtual int FrqStep
		{
			get { return _frqStep; }
			set
			{
				_frqStep = value;
				RaisePropertyChanged(nameof(FrqStep));
			}
		}


		public virtual int[] BandsToCollect { get; set; } = new int[0];

		

		public override Gnss.Greis.GreisCommand[] Messages
		{
			get { return GreisParamUtilities.GnssSpec; }
		}

		public char[] Ants { get; set; }

		public RcSpectrum(IRcModel rcDriver): base(rcDriver)
		{
			Em = GreisParamUtilities.GnssSpec;
			Dm = GreisParamUtilities.DmSpec;
		}

		protected override void InitTransformBlock()
		{
			Transformation = new TransformBlock<IGnssMessage, ISpectrumValue[]>(
				x =>
				{
					var msg = GnssMsgDecoder.DecodeGnssSpecMessage(x.Body, x.Header);
					return CollectSpecValue(msg);
				});
		}

		protected override IDisposable LinkBlock(IGnssSession session)
		{
			InitTransformBlock();
		    // A fresh transform block is built on every link; only non-null messages of type "sP"
		    // reach it, and completion of the session block propagates to it.
		    return session.LinkFilteredMessageBlock(Transformation, new DataflowLinkOptions { PropagateCompletion = true }, x => x != null && x.MessType == "sP");
		}

		/// <summary>
		/// Each message sets LastNum from FinalFrq and yields M values that share CurrFrq as Num
		/// and N as Count, so M = 2 gives two values for one frequency. The values are also kept in
		/// _spectra, and LastValue moves to CurrFrq.
		/// </summary>
		private ISpectrumValue[] CollectSpecValue(ExtendedSpecMessage message)
		{
			SpectrumParams.LastNum = (int) message.FinalFrq;
			var all = new List<ISpectrumValue>();
			for (int i = 0; i < message.M; i++)
			{
				all.Add(new SpectrumValue
				{
					Num = message.CurrFrq,
					Spect = message.S[i].Spec,
					MinAgc = message.S[i].Agcmin,
					MaxAgc = message.S[i].Agcmax,
					Count = message.N
				});
			}
			LastValue = message.CurrFrq;
			_spectra.AddRange(all);
			return all.ToArray();
		}

		protected async Task GetConditions()
		{
			_specConditions = await GetSpectrumInfo();
		}

		/// <summary>
		/// Exceptions are swallowed and reported as false; if GetSpectrumCondition throws, Devices
		/// still holds the newly read states.
		/// </summary>
		public async Task<bool> GetSpectrumInfo()
		{
			try
			{
				Devices = await Receiver.GetDeviceStatesAsync();
				Condition = await Receiver.GetSpectrumCondition();
				return true;
			}
			catch (Exception)
			{
				// ignored
			}
			return false;
		}

		/// <summary>
		/// An empty string means success. The receiver gets NAver, MAver as text and the NOut
		/// property, not the default of 10.
		/// </summary>
		public override async Task<string> InitParams(SpectrumInitParams spectrumInitParams)
		{
			CollectMode = spectrumInitParams.Mode;
			if (!await SendInitSettings(spectrumInitParams, NOut))
			{
				return Resources.SpectrumParameterErrorString;
			}

			Initialized = true;
			return string.Empty;
		}
		protected async Task<bool> SendInitSettings(SpectrumInitParams spectrumInitParams,int nOut = 10)
		{
			return await Receiver.SendInitSettings(spectrumInitParams.NAver, spectrumInitParams.MAver.ToString(), nOut);
		}

		protected async Task<bool> SendInitFreqSettings(int freqStep)
		{
			return await Receiver.SendInitFreqSettings(freqStep);
		}

		protected override async Task<string> CheckState()
		{
			return await Receiver.CheckSpectrum();
		}

		/// <summary>
		/// A non-empty result is an error text, in which case the start is retried once without the
		/// collect mode and that second result is returned.
		/// </summary>
		public override async Task<string> StartSpec(int? band = null)
		{
			_spectra = new List<ISpectrumValue>();
			var result = await Receiver.StartGnssSpec(CollectMode);
			if (!string.IsNullOrEmpty(result))
			{
				result = await Receiver.StartGnssSpec();
			}
			return result;
		}

		public override async Task<bool> CollectBands(int? band = null)
		{
			var result = await StartSpec(band);
			if (!string.IsNullOrEmpty(result))
			{
				return false;
			}
			return await Collect();
		}
		public override async Task GetStatistic()
		{
			AntStatistic = await Receiver.GetSpectrumStatistic();
			// Device states and conditions are fetched here only if no earlier call succeeded.
			if (!_specConditions)
			{
				_specConditions = await GetSpectrumInfo();	
			}			
		}

		/// <summary>
		/// Conditions are read first. A failure in the base returns the Error property rather than
		/// the base's own text.
		/// </summary>
		protected override async Task<string> GetSpectrumParams()
		{
			await GetConditions();
			SpectrumParams = await Receiver.GetSpecParams();
			if (SpectrumParams == null )
			{
				return Resources.SpectrumParameterErrorString;
			}

			var result = await base.GetSpectrumParams();
			if (!string.IsNullOrEmpty(result))
			{
				return Error;
			}

			return string.Empty;
		}

		protected override bool LastMessage(ISpectrumValue spectrumValue)
		{
			var value = spectrumValue as SpectrumValue;
			return value != null && value.Num == SpectrumParams.LastNum;
		}

		/// <summary>
		/// Canceled or unavailable runs count as checked. Otherwise data is complete only if the
		/// last frequency seen is non-zero and equals LastNum. For example, LastNum 1500 with
		/// LastValue 1200 returns false and sets NotAllDataString, unless an error is already set.
		/// </summary>
		protected override bool CheckValues()
		{
			if (IsCanceled || NotAvailable)
			{
				return true;
			}

			if (LastValue == 0 || LastValue != SpectrumParams.LastNum)
			{
				if (string.IsNullOrEmpty(Error))
				{
					Error = Resources.NotAllDataString;
				}
			}
			return LastValue != 0 && LastValue == SpectrumParams.LastNum;
		}

		protected override async Task<bool> StopSpectrum()
		{
			await base.StopSpectrum();
			return await Receiver.StopSpectrum();
		}

		protected override void SetError(string errorTxt)
		{
			base.SetError(errorTxt);
		}

		/// <summary>
		/// Messages are ordered only after base initialisation succeeds; either failure returns
		/// false.
		/// </summary>
		public override async Task<bool> Init(SpectrumInitParams spectrumInitParams = null)
		{
			if (!await base.Init(spectrumInitParams))
			{
				return false;
			}

			if (!await OrderSpecMessages())
			{
				return false;
			}
			return true;
		}
	}
}

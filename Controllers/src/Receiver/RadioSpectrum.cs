/*
 * Turns radio spectrum messages from a GNSS session into spectrum points while the modem is held
 * in scan mode. InitParams stores the modem mode, prepares the spectrum and sets scan mode,
 * restoring the stored mode on any error; only on success does it create the point cache.
 * WaitForParams then polls the modem until its state reports scanning and reads the spectrum
 * parameters, which enables collecting. StopSpectrum turns the modem mode off and restores the
 * stored one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Communication;
using DorvoTor;
using DorvoTor.Interfaces;
using DorvoTor.Messages;
using Gnss;
using Gnss.Greis;
using LocalResources.Properties;
using ModemSpectraData;
using SpectraInterfaces;
using Controllers.GnssModem;

namespace Controllers.Receiver
{
    public class RadioSpectrum : SpectrumBase
    {
        private readonly IGnssModem _modem;
        private int _scanningCounter;
        /// <summary>
        /// Holds points gathered before initialization; it is null until InitParams succeeds and
        /// again once its contents are handed out.
        /// </summary>
        private List<ModemSpectrum> _cashedSpecs;

        public override GreisCommand[] Messages
        {
            get { return GreisParamUtilities.RadioSpec; }
        }

        public RadioSpectrum(IRcModel rcDriver, IGnssModem modem):base(rcDriver)
        {
            Em = GreisParamUtilities.RadioSpec;
            Dm = GreisParamUtilities.DmRadioSpec;
            _modem = modem;
        }

        protected override void InitTransformBlock()
        {
            Transformation =
                new TransformBlock<IGnssMessage, ISpectrumValue[]>(x =>
                {
                    return CollectSpecValue(GnssMsgDecoder.DecodeRadioSpecMessage(x.Body, x.Header));
                });
        }

        /// <summary>
        /// Before Initialized each point is only cached and an empty array returned; the first call
        /// after that returns the cached points plus the new one. Any exception yields null instead
        /// of an array.
        /// </summary>
        private ModemSpectrum[] CollectSpecValue(RadioSpecMessage message)
        {
            try
            {

                var specPoint = new ModemSpectrum
                {
                    CurAmp = message.pwr,
                    CurFrq = message.frq
                };
                // CheckValues reads a LastValue of zero as no data received.
                LastValue = specPoint.CurFrq;
                // A point not above the last one held starts a new sweep: the points held belong
                // to an earlier sweep and are dropped, so the cache holds one sweep at most.
                if (_cashedSpecs != null && _cashedSpecs.Count > 0 && specPoint.CurFrq <= _cashedSpecs[_cashedSpecs.Count - 1].CurFrq)
                    _cashedSpecs.Clear();
                if (!Initialized)
                {
                    _cashedSpecs.Add(specPoint);
                    return new ModemSpectrum[0];
                }
                if (_cashedSpecs != null)
                {
                    _cashedSpecs.Add(specPoint);
                    var n = _cashedSpecs.ToArray();
                    // Clearing the cache ends batching, so every later point is returned alone and
                    // the sweep check above is skipped.
                    _cashedSpecs = null;
                    return n;
                }
                return new[] {specPoint};
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected override IDisposable LinkBlock(IGnssSession session)
        {
            // A fresh block is built on each link, so a block completed by an earlier session is
            // not reused.
            InitTransformBlock();
            // Only non-null messages of type "ms" reach the transform, and the session's
            // completion is passed on to it.
            return session.LinkFilteredMessageBlock(Transformation, new DataflowLinkOptions { PropagateCompletion = true },
                x => x !=null && x.MessType == "ms" );
        }

        public override async Task<string> InitParams(SpectrumInitParams spectrumInitParams)
        {
            // The stored mode is what ModemModeRestoreAsync returns to, both on failure here and
            // in StopSpectrum.
            await _modem.ModemModeStoreAsync(_modem.SpecDriver, _modem.SpecDriverState.ModemPort);
            Error = await _modem.PrepareSpectrum();
            if (string.IsNullOrEmpty(Error))
            {
                Error = await _modem.SetModeScan();
            }
            if (!string.IsNullOrEmpty(Error))
            {
                await _modem.ModemModeRestoreAsync();
                return Error;
            }

            _cashedSpecs = new List<ModemSpectrum>();
            return Error;
        }
        
        public async Task<string> WaitForParams()
        {
            
            //сообщения по сканированию
            if (!await WaitForScanningState(2000))
                Error = Resources.RadioScanErrorString;
            else
                Error = await InitScanParams();
            IsCollecting = string.IsNullOrEmpty(Error);
            return Error;
        }

        public async Task<bool> WaitForScanningState(int period)
        {
            await Task.Delay(period);
            // With period 2000 the loop waits 2 s, then checks up to 60 times with 2 s between,
            // about two minutes in all; the counter is never reset, so later calls share what is
            // left.
            while (!IsCanceled && !NotAvailable && (_scanningCounter < 60))
            {
                if (await IsScanningState())
                    return true;
                await Task.Delay(period);
                _scanningCounter++;
            }
            return false;
        }

        public async Task<string> InitScanParams()
        {
            Error = await _modem.GetSpectrumParams();
            SpectrumParams = _modem.SpecParams;
            // Yields an empty string only when there is no error and parameters were read.
            return !string.IsNullOrEmpty(Error ) || SpectrumParams == null ? Error : string.Empty;
        }

        protected async Task<bool> IsScanningState()
        {
            await _modem.RefreshSpecPortAndStateAsync();
            // The check is a case-sensitive substring match on the state text.
            return _modem.SpecDriverState.ModemState.Contains("scan");
        }

        protected override bool CheckValues()
        {
            if (!Initialized)
                Error = Resources.ModemNotDetectedString;
            // The missing-data message is set only when no error is already present, so the
            // not-detected message wins.
            if (LastValue == 0 && string.IsNullOrEmpty(Error))
                Error = Resources.NotAllDataString;
            return LastValue != 0;
        }

        protected override bool LastMessage(ISpectrumValue spectrumValue)
        {
            // No message ends the run; collecting goes on until stopped.
            return false;

        }

        protected override async Task<bool> StopSpectrum()
        {
            await base.StopSpectrum();
            // The mode is turned off before the stored mode is restored.
            await _modem.ModemModeOffAsync(_modem.SpecDriver);
            await _modem.ModemModeRestoreAsync();
            return true;
        }

        public override async Task<string> StartSpec(int? band = null)
        {
            if (!await OrderSpecMessages())
                return "Start error";
            return string.Empty;
            
        }
    }
}

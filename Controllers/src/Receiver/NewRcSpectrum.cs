/*
 * Decodes the newer spectrum message format from a GNSS receiver session into arrays of spectrum
 * points and detects when a full sweep has arrived. LinkBlock sends messages of type "Sp" through
 * a dataflow TransformBlock into CollectSpecValue, which numbers points upward from each message's
 * Frq0 and records the current band, time tag, antenna and log point. StartSpec resets that
 * tracking state before asking the receiver to start, and InitParams sets Initialized only when
 * both settings commands succeed. CheckValues, CheckLastValue and LastMessage all derive from
 * AllAntennas.
 */
namespace Controllers.Receiver
{
    using System;
    using System.Linq;

    using Gnss;
    using Gnss.Greis;

    using GnssSpectraData;

    using DorvoTor;
    using DorvoTor.Interfaces;

    using SpectraInterfaces;

    using Utilities;

    public class NewRcSpectrum : RcSpectrum

    {
        private string _band;

        private int _bandNum;

        private int _timeTag;

        private char _ant;

        private int _count;

        private string _logPoint;

        private bool _lastMessage;

        /// <summary>
        /// Passed to SendInitSettings in InitParams as the output count.
        /// </summary>
        public override int NOut { get; set; } = 100;

        public override int[] BandsToCollect { get; set; } = { 0, 3, 4, 6, 10 };

        private char LastAnt
        {
            get
            {
                return this.Ants.LastOrDefault();
            }
        }

        /// <summary>
        /// True when the latest message repeated the previous band, time tag, antenna and mode and,
        /// if Ants is not empty, the current antenna is its last entry. When Ants is empty, the
        /// repeat alone is enough. For example, with Ants = {'A','B'}, a repeat on 'B' gives true
        /// and a repeat on 'A' gives false.
        /// </summary>
        private bool AllAntennas
        {
            get
            {
                return this.LastAnt == default(char) ? this._lastMessage : this._lastMessage && this._ant == this.LastAnt;
            }
        }

        public NewRcSpectrum(IRcModel rcDriver)
            : base(rcDriver)
        {
            this.Em = GreisParamUtilities.GnssSpecNew;
            this.Dm = GreisParamUtilities.DmSpecNew;
        }

        private SpectrumParams Params => this.SpectrumParams as SpectrumParams;

        protected override void InitTransformBlock()
        {
            this.Transformation = new System.Threading.Tasks.Dataflow.TransformBlock<IGnssMessage, ISpectrumValue[]>(x => this.CollectSpecValue(GnssMsgDecoder.DecodeGnssSpecNewMessage(x.Body, x.MessType)));
        }

        /// <summary>
        /// Sends the general settings with NOut, then the frequency step only if that succeeded.
        /// Either failure returns the localized error text and leaves Initialized unchanged;
        /// success returns an empty string.
        /// </summary>
        public override async System.Threading.Tasks.Task<string> InitParams(SpectrumInitParams spectrumInitParams)
        {
            this.CollectMode = spectrumInitParams.Mode;
            var result = await this.SendInitSettings(spectrumInitParams, this.NOut);
            if (result)
            {
                result = await this.SendInitFreqSettings(this.FrqStep);
            }

            if (!result)
            {
                return LocalResources.Properties.Resources.SpectrumParameterErrorString;
            }

            this.Initialized = true;
            return string.Empty;
        }

        /// <summary>
        /// Messages with a non-zero CurSize give band-tagged values and update the tracking state.
        /// Empty ones give plain values numbered on from Frq0, or an empty array with NotAvailable
        /// set when LastValue or Frq0 is 0. Any exception gives null.
        /// </summary>
        private ISpectrumValue[] CollectSpecValue(DorvoTor.Messages.NewSpecMessage message)
        {
            ISpectrumValue[] value = null;
            bool lastMessage;
            int lastNum;
            try
            {
                lastNum = message.Frq0;
                lastMessage = false;

                if (message.CurSize != 0)
                {
                    // The comparison runs before the fields are overwritten, so lastMessage means
                    // this message has the same band, time tag, antenna and mode as the one before
                    // it.
                    lastMessage = this._band == message.Band && this._timeTag == message.TimeTag && this._ant == message.Antenna && this._logPoint == message.Mode;

                    this.Params.LastNum = message.CurSize - 1;

                    this._band = message.Band;
                    this._bandNum = message.NameId;
                    this._timeTag = message.TimeTag;

                    // A blank antenna keeps the previous one, so such messages stay attributed to
                    // the last antenna seen.
                    if (message.Antenna != default(char))
                    {
                        this._ant = message.Antenna;
                    }

                    // The stored log point is taken from Mode, and only when the message has a
                    // non-empty LogPoint.
                    if (message.LogPoint != null && message.LogPoint.Length != 0)
                    {
                        this._logPoint = message.Mode;
                    }

                    // Each band group's step array is sized to its band count on first use, then
                    // gets this message's step at the current band's NameId index.
                    foreach (var band in this.Params.BandsFreqs)
                    {
                        if (band.FreqSteps == null)
                        {
                            band.FreqSteps = new double[band.Bands.Length];
                        }

                        band.FreqSteps[this._bandNum] = message.CurStep;
                    }

                    // Each point becomes one value, and Num counts up from Frq0; for example, Frq0
                    // = 200 with three points gives 200, 201 and 202, and LastValue then becomes
                    // 202.
                    value = message.Points.Select(
                        p => new BandSpectrumValue
                                 {
                                     Num = lastNum++,
                                     Spect = new short[] { p },
                                     MinAgc = new byte[0],
                                     Count = message.NOut,
                                     Band = this._band,
                                     BandNum = this._bandNum,
                                     TimeTag = this._timeTag,
                                     Ant = this._ant,
                                     LogPint = this._logPoint
                                 }).ToArray();

                 }
                else
                {
                    if (this.LastValue == 0 || lastNum == 0)
                    {
                        this.NotAvailable = true;
                        return new BandSpectrumValue[0];
                    }

                    value = message.Points.Select(
                        p => new SpectrumValue
                                 {
                                     Num = lastNum++,
                                     Spect = new short[] { p },
                                     MinAgc = new byte[0],
                                     Count = message.NOut,
                                 }).ToArray();
                }

                this.LastValue = lastNum - 1;
                this._count++;
                // Stored last, so AllAntennas reflects this message only after its values are
                // built.
                this._lastMessage = lastMessage;
                return value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected override IDisposable LinkBlock(IGnssSession session)
        {
            this.InitTransformBlock();
            // Only non-null "Sp" messages reach the transform block, and completion of the
            // session's source is passed on to it.
            return session.LinkFilteredMessageBlock(this.Transformation, new System.Threading.Tasks.Dataflow.DataflowLinkOptions { PropagateCompletion = true }, x => x != null && x.MessType == "Sp");
        }

        public override async System.Threading.Tasks.Task<string> StartSpec(int? band)
        {
            // Resets the counters and the header tracking, so the first message of a new run is
            // compared with blank values instead of the previous run's.
            this._count = 0;
            GnssMsgDecoder._count = 0;
            this.NotAvailable = false;
            this.InitInternal();
            this._band = string.Empty;
            this._ant = default(char);
            this._logPoint = string.Empty;
            this._timeTag = 0;
            this._lastMessage = false;
            return await this.Receiver.StartGnssSpec(band.Value);
        }

        /// <summary>
        /// Returns false once a full sweep over every antenna has been seen.
        /// </summary>
        protected override bool CheckLastValue()
        {
            return !this.AllAntennas;
        }

        protected override bool CheckValues()
        {
            return this.IsCanceled || this.NotAvailable || this.AllAntennas;
        }

        protected override bool LastMessage(ISpectrumValue spectrumValue)
        {
            return this.AllAntennas;
        }

    }
}

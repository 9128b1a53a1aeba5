/*
 * Wraps the raw messages of one receiver epoch, keyed by short case-sensitive identifiers, and
 * decodes each one through GnssMsgDecoder only when it is read. Most decoded properties keep the
 * first non-null result in a private backing field; the position, RMS, RTK and alarm properties
 * decode again on every access. The constructor builds the satellite list once through
 * GetSatellites. GetSatellites takes satellite identities from the SX or SI message, and
 * AddSatInfo fills each satellite from per-satellite arrays by its index. Antennas and
 * MulltiSatellites regroup that list by antenna, and BLines, RtkEngines and the RMS or DOP helpers
 * combine several messages into derived values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvoTor;
using DorvoTor.Enums;
using DorvoTor.Messages;

// ReSharper disable once CheckNamespace
namespace Gnss
{
    public class EpochInfo
    {
        public uint Num { get; set; }

        public ReceiverTimeMessage RTime { get; private set; }

        /// <summary>
        /// When true, AddSatInfo also fills every key of each SatInfo.Flags from the message stored
        /// under that same key.
        /// </summary>
        private readonly bool _flags;

        /// <summary>
        /// Lookups use the default case-sensitive comparer, so "EL" and "El", "BL" and "bL", and
        /// "PG" and "pg" are separate messages. The constructor replaces the initializer with the
        /// caller's dictionary reference, so later changes to it show through in the uncached
        /// properties.
        /// </summary>
        private Dictionary<string, byte[]> _messageDict { get; } = new Dictionary<string, byte[]>();
        /// <summary>
        /// _flags must be assigned before GetSatellites runs, because AddSatInfo reads it.
        /// Satellites is computed only here, so it reflects the dictionary as it stood at
        /// construction.
        /// </summary>
        public EpochInfo(Dictionary<string, byte[]> messageDict, ReceiverTimeMessage start, bool flags = false)
        {
            _messageDict = messageDict;
            RTime = start;
            _flags = flags;
            _satellites = GetSatellites();
        }

        /// <summary>
        /// Not cached: each read looks up and decodes "PG" again.
        /// </summary>
        public GeodeticPositionMessage GeodeticPosition => !_messageDict.ContainsKey("PG") ? null : GnssMsgDecoder.DecodeGeodeticPosition(_messageDict["PG"], "PG");

        public CartesianPositionMessage CartesianPosition => !_messageDict.ContainsKey("PO") ? null : GnssMsgDecoder.DecodeCartesianPosition(_messageDict["PO"], "PO");

        /// <summary>
        /// The ?? pattern stores the decoded value on first use. A missing key yields null, which
        /// is not stored, so the lookup repeats on every read until a value is found.
        /// </summary>
        public ReceiverDateMessage RDate => _rDate ?? (_rDate = _messageDict.ContainsKey("RD") ? GnssMsgDecoder.DecodeReceiverDate(_messageDict["RD"], "RD") : null);
        private ReceiverDateMessage _rDate;

        public GeodeticVelocityMessage GeodeticVelocity => _geodeticVelocity ?? (_geodeticVelocity = _messageDict.ContainsKey("VG") ? GnssMsgDecoder.DecodeGeodeticVelocity(_messageDict["VG"], "VG") : null);
        private GeodeticVelocityMessage _geodeticVelocity;

        public DilutionOfPrecision DopMessage => _dopMessage ?? (_dopMessage = _messageDict.ContainsKey("DP") ? GnssMsgDecoder.DecodeDilutionOfPrecision(_messageDict["DP"], "DP") : null);

        private DilutionOfPrecision _dopMessage;

        public TimeOffsetMessage TimeOffset => _timeOffset ?? (_timeOffset = _messageDict.ContainsKey("TO") ? GnssMsgDecoder.DecodeTimeOffsetMessage(_messageDict["TO"], "TO") : null);

        private TimeOffsetMessage _timeOffset;

        public DerivTimeOffsetMessage DerivTimeOffset => _derivTimeOffset ?? (_derivTimeOffset = _messageDict.ContainsKey("DO") ? GnssMsgDecoder.DecodeDerivTimeOffsetMessage(_messageDict["DO"], "DO") : null);

        private DerivTimeOffsetMessage _derivTimeOffset;

        public DataLinkMessage DataLink => _dataLink ?? (_dataLink = _messageDict.ContainsKey("DL") ? GnssMsgDecoder.DecodeDataLinkStatus(_messageDict["DL"], "DL") : null);

        private DataLinkMessage _dataLink;

        public SatIndMessage Si => _si ?? (_si = _messageDict.ContainsKey("SI") ? GnssMsgDecoder.DecodeSiMessage(_messageDict["SI"], "SI") : null);
        private SatIndMessage _si;

        public ExSatIndMessage Sx => _sx ?? (_sx = _messageDict.ContainsKey("SX") ? GnssMsgDecoder.DecodeSXMessage(_messageDict["SX"], "SX") : null);
        private ExSatIndMessage _sx;

        public SatMessage<byte> Nn => _nn ?? (_nn = _messageDict.ContainsKey("NN") ? GnssMsgDecoder.DecodeSatByteMessage(_messageDict["NN"], "NN") : null);
        private SatMessage<byte> _nn;

        public SatMessage<byte> Az => _az ?? (_az = _messageDict.ContainsKey("AZ") ? GnssMsgDecoder.DecodeSatByteMessage(_messageDict["AZ"], "AZ") : null);
        private SatMessage<byte> _az;

        public SatMessage<sbyte> EL => _eL ?? (_eL = _messageDict.ContainsKey("EL") ? GnssMsgDecoder.DecodeSatSByteMessage(_messageDict["EL"], "EL") : null);
        private SatMessage<sbyte> _eL;

        public SatMessage<byte> Ec => _ec ?? (_ec = _messageDict.ContainsKey("EC") ? GnssMsgDecoder.DecodeSatByteMessage(_messageDict["EC"], "EC") : null);
        private SatMessage<byte> _ec;

        public SatMessage<byte> E1 => _e1 ?? (_e1 = _messageDict.ContainsKey("E1") ? GnssMsgDecoder.DecodeSatByteMessage(_messageDict["E1"], "E1") : null);
        private SatMessage<byte> _e1;

        public SatMessage<byte> E2 => _e2 ?? (_e2 = _messageDict.ContainsKey("E2") ? GnssMsgDecoder.DecodeSatByteMessage(_messageDict["E2"], "E2") : null);
        private SatMessage<byte> _e2;

        public SatMessage<byte> E3 => _e3 ?? (_e3 = _messageDict.ContainsKey("E3") ? GnssMsgDecoder.DecodeSatByteMessage(_messageDict["E3"], "E3") : null);
        private SatMessage<byte> _e3;

        public SatMessage<byte> E5 => _e5 ?? (_e5 = _messageDict.ContainsKey("E5") ? GnssMsgDecoder.DecodeSatByteMessage(_messageDict["E5"], "E5") : null);
        private SatMessage<byte> _e5;

        public SatMessage<byte> El => _el ?? (_el = _messageDict.ContainsKey("El") ? GnssMsgDecoder.DecodeSatByteMessage(_messageDict["El"], "El") : null);
        private SatMessage<byte> _el;

        public SatMessage<int> Dc => _dc ?? (_dc = _messageDict.ContainsKey("DC") ? GnssMsgDecoder.DecodeSatIntMessage(_messageDict["DC"], "DC") : null);
        private SatMessage<int> _dc;

        public SatStatusIndex Ss => _ss ?? (_ss = _messageDict.ContainsKey("SS") ? GnssMsgDecoder.DecodeSatStatusMessage(_messageDict["SS"], "SS") : null);
        private SatStatusIndex _ss;

        public SatMessage<ushort> Tc => _tc ?? (_tc = _messageDict.ContainsKey("TC") ? GnssMsgDecoder.DecodeSatUShortMessage(_messageDict["TC"], "TC") : null);
        private SatMessage<ushort> _tc;

        public SatMessage<ushort> Sc => _sc ?? (_sc = _messageDict.ContainsKey("SC") ? GnssMsgDecoder.DecodeSatUShortMessage(_messageDict["SC"], "SC") : null);
        private SatMessage<ushort> _sc;

        public SatMessage<ushort> S2 => _s2 ?? (_s2 = _messageDict.ContainsKey("S2") ? GnssMsgDecoder.DecodeSatUShortMessage(_messageDict["S2"], "S2") : null);
        private SatMessage<ushort> _s2;

        public SatMessage<char> An => _an ?? (_an = _messageDict.ContainsKey("AN") ? GnssMsgDecoder.DecodeSatCharMessage(_messageDict["AN"], "AN") : null);
        private SatMessage<char> _an;

        public BaselineMessage Bl => _bl ?? (_bl = _messageDict.ContainsKey("BL") ? GnssMsgDecoder.DecodeBaselineMessage(_messageDict["BL"], "BL") : null);
        private BaselineMessage _bl;

        public QuaBaseLinesMessage QuaBl => _quaBl ?? (_quaBl = _messageDict.ContainsKey("bL") ? GnssMsgDecoder.DecodeQuaBaselinesMessage(_messageDict["bL"], "bL") : null);
        private QuaBaseLinesMessage _quaBl;

        public PoleGeodeticMessage PoleGeodetic => _poleGeodetic ?? (_poleGeodetic = _messageDict.ContainsKey("pg") ? GnssMsgDecoder.DecodePoleGeodetic(_messageDict["pg"], "pg") : null);
        private PoleGeodeticMessage _poleGeodetic;

        public PositionInLocalPlaneMessage LocalPos => _localPos ?? (_localPos = _messageDict.ContainsKey("mp") ? GnssMsgDecoder.DecodeLocalPosition(_messageDict["mp"], "mp") : null);

        private PositionInLocalPlaneMessage _localPos;

        /// <summary>
        /// Horizontal speed as the root of the squared latitude and longitude rates, for example 3
        /// and 4 give 5. The result is 0 when there is no "VG" message.
        /// </summary>
        public double Vel => GeodeticVelocity != null ? Math.Sqrt(Math.Pow(GeodeticVelocity.LatVel, 2) + Math.Pow(GeodeticVelocity.LonVel, 2)) : 0;

        /// <summary>
        /// Uncached, so RmsPos or RmsVel decodes "SG" up to three times per call: once for the null
        /// check and once for each component.
        /// </summary>
        public PositionVelocityRmsErrorsMessage PosVelRMsErrors => !_messageDict.ContainsKey("SG") ? null : GnssMsgDecoder.DecodePositionVelocityRmsErrors(_messageDict["SG"], "SG");

        /// <summary>
        /// Combines horizontal and vertical position RMS, for example HPos 0.03 and VPos 0.04 give
        /// 0.05.
        /// </summary>
        public double RmsPos => PosVelRMsErrors != null ? Math.Sqrt(Math.Pow(PosVelRMsErrors.HPos, 2) + Math.Pow(PosVelRMsErrors.VPos, 2)) : 0;

        public double RmsVel => PosVelRMsErrors != null ? Math.Sqrt(Math.Pow(PosVelRMsErrors.HVel, 2) + Math.Pow(PosVelRMsErrors.VVel, 2)) : 0;

        public double HRms => PosVelRMsErrors?.HPos ?? 0;
        public double VRms => PosVelRMsErrors?.VPos ?? 0;

        public SuMessage Su => !_messageDict.ContainsKey("su") ? null : GnssMsgDecoder.DecodeRtkSuMessage(_messageDict["su"], "su");

        public MuMessage Mu => !_messageDict.ContainsKey("mu") ? null : GnssMsgDecoder.DecodeRtkMuMessage(_messageDict["mu"], "mu");

        public PuMessage Pu => !_messageDict.ContainsKey("pu") ? null : GnssMsgDecoder.DecodeRtkPuMessage(_messageDict["pu"], "pu");

        /// <summary>
        /// Builds one status per entry in Su.Rtks, pairing it with the Mu engine and the Pu rover
        /// position at the same index. When Mu or Pu is absent or too short, a default RtkEngine or
        /// CartesianPos is used instead. Su, Mu and Pu are uncached, so every loop pass decodes
        /// them again. The array is empty when there is no "su" message.
        /// </summary>
        public RtkEngineStatus[] RtkEngines
        {
            get
            {
                var ret = new List<RtkEngineStatus>();
                if (Su != null)
                    for (var i = 0; i < Su.Rtks.Count; i++)
                    {
                        var rtkEn = Mu == null || Mu.RtkEngines.Length <= i ? new RtkEngine() : Mu.RtkEngines[i];

                        var roverPos = Pu == null || Pu.RoversPos.Length <= i ? new CartesianPos() : Pu.RoversPos[i];
                        ret.Add(new RtkEngineStatus(rtkEn, Su.Rtks[i], roverPos));
                    }
                return ret.ToArray();
            }
        }

        public PositionLevelAlarmMessage SbasErrorsMessage => !_messageDict.ContainsKey("Ri") ? null : GnssMsgDecoder.PositionLevelAlarmMessage(_messageDict["Ri"], "Ri");

        public RmMessage RmMessage => !_messageDict.ContainsKey("Rm") ? null : GnssMsgDecoder.RmMessage(_messageDict["Rm"], "Rm");

        /// <summary>
        /// Root sum of squares of HDop and VDop, for example 1.2 and 1.6 give 2.0. The result is 0
        /// without a "DP" message.
        /// </summary>
        public double PDop => DopMessage != null ? Math.Sqrt(Math.Pow(DopMessage.HDop, 2) + Math.Pow(DopMessage.VDop, 2)) : 0;

        /// <summary>
        /// Val is multiplied by 1000. A missing "DO" message makes the product null, which the ??
        /// turns into 0.
        /// </summary>
        public double DerTimeOffset => DerivTimeOffset?.Val * 1000 ?? 0;

        /// <summary>
        /// Decodes any key as a per-satellite ushort array. AddSatInfo uses it for the flag names.
        /// </summary>
        private SatMessage<ushort> GetFlag(string flag) => !_messageDict.ContainsKey(flag) ? null : GnssMsgDecoder.DecodeSatUShortMessage(_messageDict[flag], flag);

        private AntSatellites _satellites;

        public AntSatellites Satellites => _satellites;

        /// <summary>
        /// SX is used when present; otherwise SI is used; with neither, the list is empty. The loop
        /// index i is the satellite's position in the identity message, and it indexes every
        /// parallel array in AddSatInfo.
        /// </summary>
        public AntSatellites GetSatellites()
        {
            var items = new AntSatellites { Satellites = new List<SatInfo>() };
            if (Sx != null)
            {
                // NN lists one number per GLONASS satellite in order, so the k-th GLONASS
                // satellite in SX takes Nn[k]. Once NN runs out, the remaining GLONASS satellites
                // keep their SatNum from SX.
                var glO = 0;
                for (var i = 0; i < Sx.ESi.Length; i++)
                {
                    var esI = Sx.ESi[i];
                    var sat = new SatInfo { SatSys = esI.System, Num = esI.SatNum, Freq = esI.Freq };
                    if (Nn != null && sat.SatSys == SatSystem.GLONASS && glO < Nn.ValArray.Length)
                        sat.Num = Nn.ValArray[glO++];

                    AddSatInfo(sat, i);
                    items.Add(sat);
                }
            }
            else if (Si != null)
            {
                // Counts the GLONASS entries consumed from NN in the SI branch.
                var j = 0;
                for (var i = 0; i < Si.ValArray.Length; i++)
                {
                    var sat = new SatInfo { SatSys = SatIndMessage.MapIndToSys(Si.ValArray[i]), Num = SatIndMessage.MapIndToPrn(Si.ValArray[i]), };

                    // An indicator whose mapped system equals 0xFF is treated the same as GLONASS.
                    if (sat.SatSys == SatSystem.GLONASS || (int)sat.SatSys == 0xFF)
                    {
                        if (Nn != null)
                        {
                            // When NN is exhausted, the loop stops, and every later SI entry is
                            // dropped, whatever its system.
                            if (j == Nn.ValArray.Length)
                                break;
                            // The frequency comes from the raw indicator, for example a raw value
                            // of 50 gives 5.
                            sat.Freq = Si.ValArray[i] - 45;
                            sat.Num = Nn.ValArray[j++];
                        }
                    }

                    AddSatInfo(sat, i);
                    items.Add(sat);
                }
            }

            return items;
        }

        /// <summary>
        /// Lists distinct antenna characters in order of first appearance, since GroupBy keeps the
        /// order in which keys first appear.
        /// </summary>
        public List<char> Antennas => Satellites.Satellites.GroupBy(s => s.Antenna)
            .Select(g => g.First().Antenna).ToList();

        /// <summary>
        /// Recomputed on every access: each antenna character maps to a new AntSatellites holding
        /// its satellites in list order.
        /// </summary>
        public Dictionary<char, AntSatellites> MulltiSatellites
            => Satellites.Satellites.GroupBy(s => s.Antenna).ToDictionary(group => group.Key,
                group => new AntSatellites { Satellites = group.ToList() });

        /// <summary>
        /// Mutates and returns the same SatInfo. Each optional array is used only when its message
        /// exists and is long enough for ind; otherwise that field keeps its default.
        /// </summary>
        private SatInfo AddSatInfo(SatInfo satInfo, int ind)
        {
            if (Az != null && ind < Az.ValArray.Length)
                satInfo.AzRaw = Az.ValArray[ind];
            if (EL != null && ind < EL.ValArray.Length)
                satInfo.Elev = EL.ValArray[ind];
            if (Ec != null && ind < Ec.ValArray.Length)
                satInfo.Sn1 = Ec.ValArray[ind];
            if (E1 != null && ind < E1.ValArray.Length)
                satInfo.Sn2 = E1.ValArray[ind];
            if (E2 != null && ind < E2.ValArray.Length)
                satInfo.Sn3 = E2.ValArray[ind];
            if (E3 != null && ind < E3.ValArray.Length)
                satInfo.Sn4 = E3.ValArray[ind];
            if (E5 != null && ind < E5.ValArray.Length)
                satInfo.Sn5 = E5.ValArray[ind];
            if (El != null && ind < El.ValArray.Length)
                satInfo.Sn6 = El.ValArray[ind];
            if (Dc != null && ind < Dc.ValArray.Length)
                satInfo.Doppler = Dc.ValArray[ind];
            if (Ss != null && ind < Ss.ValArray.Length)
                satInfo.Status = Ss.ValArray[ind];
            if (Tc != null && ind < Tc.ValArray.Length)
                satInfo.TrackT = Tc.ValArray[ind];
            if (Sc != null && ind < Sc.ValArray.Length)
                satInfo.CSlipL1 = Sc.ValArray[ind];
            if (S2 != null && ind < S2.ValArray.Length)
                satInfo.CSlipL2 = S2.ValArray[ind];
            if (An != null && ind < An.ValArray.Length)
                satInfo.Antenna = An.ValArray[ind];
            // Keys are copied to a list first, so entries of Flags can be assigned while looping.
            // GetFlag decodes each flag message once per satellite.
            if (_flags)
                foreach (var key in satInfo.Flags.Keys.ToList())
                {
                    var val = GetFlag(key);
                    if (val != null && ind < val.ValArray.Length)
                        satInfo.Flags[key] = val.ValArray[ind];
                }
            return satInfo;
        }

        /// <summary>
        /// The "bL" message takes precedence and yields three baselines, AB, AC and AD, taken from
        /// Bl0, Bl1 and Bl2 with Solutions[0..2]. Otherwise "BL" yields a single AB baseline, with
        /// Sol cast to SolutionType. The result is an empty array when both are missing.
        /// </summary>
        public BaseLine[] BLines
        {
            get
            {
                if (QuaBl == null)
                    return Bl == null ? new BaseLine[0] : new[] { new BaseLine { Name = "AB", X = Bl.X, Y = Bl.Y, Z = Bl.Z, Solution = (SolutionType)Bl.Sol } };
                return new[]
                {
                    new BaseLine { Name = "AB", X = QuaBl.Bl0[0], Y = QuaBl.Bl0[1], Z = QuaBl.Bl0[2], Solution = QuaBl.Solutions[0] },
                    new BaseLine { Name = "AC", X = QuaBl.Bl1[0], Y = QuaBl.Bl1[1], Z = QuaBl.Bl1[2], Solution = QuaBl.Solutions[1] },
                    new BaseLine { Name = "AD", X = QuaBl.Bl2[0], Y = QuaBl.Bl2[1], Z = QuaBl.Bl2[2], Solution = QuaBl.Solutions[2] }
                };
            }
        }

        /// <summary>
        /// Returns null when there is no "pg" message.
        /// </summary>
        public ITilt CreateTiltInfo() => PoleGeodetic != null ? new TiltInfo(PoleGeodetic, 0) : null;

        /// <summary>
        /// Gives a default CartesianPos without "PO". Because CartesianPosition is uncached, this
        /// decodes "PO" up to four times.
        /// </summary>
        public CartesianPos CreateCartesianPos() => CartesianPosition == null ? new CartesianPos() : new CartesianPos
        {
            X = CartesianPosition.X,
            Y = CartesianPosition.Y,
            Z = CartesianPosition.Z
        };
    }
}

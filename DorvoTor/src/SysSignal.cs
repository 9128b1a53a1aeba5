/*
 * Pairs a satellite system with a signal and maps per-system slot numbers to signals.
 * DefaultSignals is the built-in slot table. GetSlotSignal looks up slots in any such table, and
 * GetDefaultSlotSignal looks them up in the built-in one for a spoofing-system code. GetFromString
 * builds an instance from a system name directly followed by a signal name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DorvoTor.Enums;
using Utilities;

namespace DorvoTor
{
    public class SysSignal
    {
        public SatSystem System { get; set; }
        public Signal Signal { get; set; }

        /// <summary>
        /// Maps slot number to signal for each system. Slots are not contiguous: SBAS has only 0
        /// and 4, and NavIC only 4. The table and its SignalFreq objects are shared static
        /// instances, so changing an entry changes it for every caller.
        /// </summary>
        public static Dictionary<SatSystem, Dictionary<int, SignalFreq>> DefaultSignals = new Dictionary<SatSystem, Dictionary<int, SignalFreq>>
        {
            {
                SatSystem.GPS, new Dictionary<int, SignalFreq>
                {
                    { 0, new SignalFreq { Name = Signal.CA.ToString() } },
                    { 1, new SignalFreq { Name = Signal.P1.ToString() } },
                    { 2, new SignalFreq { Name = Signal.P2.ToString() } },
                    { 3, new SignalFreq { Name = Signal.L2C.ToString() } },
                    { 4, new SignalFreq { Name = Signal.L5.ToString() } },
                    { 5, new SignalFreq { Name = Signal.L1C.ToString() }}
                }
            },
            {
                SatSystem.QZSS, new Dictionary<int, SignalFreq>()
                {
                    { 0, new SignalFreq { Name = Signal.CA.ToString() } },
                    { 1, new SignalFreq { Name = Signal.SAIF.ToString() } },
                    { 2, new SignalFreq { Name = Signal.LEX.ToString() } },
                    { 3, new SignalFreq { Name = Signal.L2C.ToString() } },
                    { 4, new SignalFreq { Name = Signal.L5.ToString() } },
                    { 5, new SignalFreq { Name = Signal.L1C.ToString() } }
                }
            },
            {
                SatSystem.SBAS, new Dictionary<int, SignalFreq>()
                {
                    { 0, new SignalFreq { Name = Signal.L1.ToString() } },
                    { 4, new SignalFreq { Name = Signal.L5.ToString() } },
                    
                }
            },
            {
                SatSystem.GAL, new Dictionary<int, SignalFreq>
                {
                    { 0, new SignalFreq { Name = Signal.E1.ToString() } },
                    { 1, new SignalFreq { Name = Signal.E5.ToString() } },
                    { 2, new SignalFreq { Name = Signal.E5B.ToString() } },
                    { 3, new SignalFreq { Name = Signal.E6.ToString() } },
                    { 4, new SignalFreq { Name = Signal.E5A.ToString() } },
                }
            },
            {
                SatSystem.GLO, new Dictionary<int, SignalFreq>
                {
                    { 0, new SignalFreq { Name = Signal.CAL1.ToString() } },
                    { 1, new SignalFreq { Name = Signal.P1.ToString() } },
                    { 2, new SignalFreq { Name = Signal.P2.ToString() } },
                    { 3, new SignalFreq { Name = Signal.CAL2.ToString() } },
                    { 4, new SignalFreq { Name = Signal.L3.ToString() } },
                }
            },
            {
                SatSystem.BDS, new Dictionary<int, SignalFreq>
                {
                    { 0, new SignalFreq { Name = Signal.B11.ToString() } },
                    { 1, new SignalFreq { Name = Signal.B12.ToString() } },
                    { 2, new SignalFreq { Name = Signal.B2.ToString() } },
                    { 3, new SignalFreq { Name = Signal.B3.ToString() } },
                    { 4, new SignalFreq { Name = Signal.B5A.ToString() } },
                    { 5, new SignalFreq { Name = Signal.B1C.ToString() } },
                }
            },
            {
                SatSystem.NavIC, new Dictionary<int, SignalFreq>()
                {
                    { 4, new SignalFreq {Name=Signal.L5.ToString() } }
                }
            },
            {
                SatSystem.LBAND, new Dictionary<int, SignalFreq>()
                {
                    { 0, new SignalFreq { Name = Signal.L1.ToString() } },
                }
            }
        };

        public static SignalFreq GetSlotSignal(
            Dictionary<SatSystem, Dictionary<int, SignalFreq>> slotSignals, SatSystem system, int slotNum)
        {
            // Both keys must exist. A missing system or slot yields a new default SignalFreq
            // instead of null or an exception, while a hit returns the table's own instance.
            if (slotSignals.ContainsKey(system) && slotSignals[system].ContainsKey(slotNum))
                return slotSignals[system][slotNum];
            return new SignalFreq();
        }

        /// <summary>
        /// Formats as system/signal, such as GPS/CA; GetFromString expects no separator between the
        /// two names.
        /// </summary>
        public override string ToString() => $"{System}/{Signal}";

        public static SysSignal GetFromString(string sysSignal)
        {
            // Null or empty input returns null without logging.
            if (string.IsNullOrEmpty(sysSignal))
                return null;

            // System names are tried in enum declaration order and the first one that prefixes the
            // input wins, so where one name prefixes another, the earlier declared one decides.
            foreach (var s in Enum.GetNames(typeof(SatSystem)))
            {

                try
                {
                    // For example, gpsca upper-cases to GPSCA, matches GPS, and the remainder CA
                    // parses as Signal.CA. Because the remainder is upper-case and Enum.Parse here
                    // is case-sensitive, only upper-case Signal names can match.
                    if (sysSignal.ToUpperInvariant().StartsWith(s, StringComparison.OrdinalIgnoreCase))
                    {
                        var sat = (SatSystem)Enum.Parse(typeof(SatSystem), s);
                        return new SysSignal
                        {
                            System = sat,
                            Signal = (Signal)Enum.Parse(typeof(Signal),
                                sysSignal.ToUpperInvariant().Substring(sat.ToString().Count())),
                        };
                    }
                }
                catch (Exception e)
                {
                    // A remainder naming no Signal makes Enum.Parse throw. The error goes to debug
                    // output and the log, and null is returned without trying further systems.
                    Debug.WriteLine(e);
                    Logger.TraceError(e);
                    return null;
                }
            }
            // Reached when no system name prefixes the input.
            return null;
        }

        public static Signal GetDefaultSlotSignal(SatSystemSpoofEnum system, int slot)
        {
            // GLCDMA is handled before the table: only slot 4 gives L3 and every other slot gives
            // UNKN.
            if (system == SatSystemSpoofEnum.GLCDMA)
                return slot == 4 ? Signal.L3 : Signal.UNKN;

            // Converts by numeric value, so each SatSystemSpoofEnum member used here must share
            // its number with the matching SatSystem member.
            var sat = (SatSystem)system;
            // A missing system or slot gives UNKN.
            return DefaultSignals.ContainsKey(sat) && DefaultSignals[sat].ContainsKey(slot)
                ? DefaultSignals[sat][slot].Signal
                : Signal.UNKN;
        }
    }
}

/*
 * SignalFreq names one signal and maps that name to the Signal enum. SlotInfo ties a system and a
 * slot number to a slot-to-signal table and to tracking figures.
 */
using System.Collections.Generic;
using DorvoTor.Enums;

namespace DorvoTor
{
    public struct SignalFreq
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public float Offsets { get; set; }

        /// <summary>
        /// Upper-cases Name and parses it as a Signal member, case-sensitive. Null, empty or
        /// unmatched names give NoData. Enum.TryParse also accepts numeric text, so "3" parses to
        /// value 3 whether or not a member has it.
        /// </summary>
        public Signal Signal
        {
            get
            {
                Signal signal;
                if (!string.IsNullOrEmpty(Name) && System.Enum.TryParse(Name.ToUpperInvariant(), out signal)) return signal;
                return DorvoTor.Enums.Signal.NoData;
            }
        }
    }

    public class SlotInfo
    {
        public SatSystem Sys { get; set; }
        public Dictionary<int, SignalFreq> Signals { get; set; }
        public int Num { get; set; }

        /// <summary>
        /// Looks up Num in Signals, and a missing slot gives NoData. Signals must be set first,
        /// since a null table throws here.
        /// </summary>
        public Signal Signal
        {
            get { return Signals.ContainsKey(Num) ? Signals[Num].Signal : DorvoTor.Enums.Signal.NoData; }
        }

        public int Tracked { get; set; }
        public double AvSn { get; set; }
    }
}

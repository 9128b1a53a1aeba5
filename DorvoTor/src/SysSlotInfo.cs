/*
 * Per-system slot summary: six SlotInfo entries for one system that all share a single signal
 * table, plus integer counts named Used, Spoofed, Blocked, Faked and Replaced.
 */
using System.Collections.Generic;
using DorvoTor.Enums;

namespace DorvoTor
{
    public class SysSlotInfo
    {
        public SatSystem Sys { get; private set; }
        /// <summary>
        /// Six entries, indexed by slot numbers 0 to 5.
        /// </summary>
        public SlotInfo[] Slots { get; set; } = new SlotInfo[6];

        public int Used { get; set; }
        public int Spoofed { get; set; }
        public int Blocked { get; set; }
        public int Faked { get; set; }
        public int Replaced { get; set; }

        public SysSlotInfo(SatSystem sys, Dictionary<int, SignalFreq> signals)
        {
            Sys = sys;

            // The initializer leaves six null entries, so each one gets a new SlotInfo with this
            // system and its index as Num. Every slot then points at the same signals dictionary,
            // so a change to it shows in all six. A null signals makes each slot's Signal throw
            // when read.
            for (var i = 0; i < Slots.Length; i++)
            {
                if (Slots[i] == null)
                    Slots[i] = new SlotInfo { Sys = sys, Num = i };
                Slots[i].Signals = signals;
            }
        }
    }
}

/*
 * Holds the default mapping from satellite system and slot number to signal name, plus two lookups
 * over such tables. DefaultSignals is the built-in table. GetSlotSignal searches any table the
 * caller passes and makes up a name when a slot is missing. GetDefaultSlotSignal always uses
 * DefaultSignals and returns the parsed Signal. Unknown systems use the "Sl_" plus slot-number
 * naming both in the table and in the fallback. Any inner dictionary handed on, for example to
 * SysSlotInfo, stays a shared reference rather than a copy.
 */
using System.Collections.Generic;
using DorvoTor.Enums;

namespace DorvoTor
{
    /// <summary>
    /// Stateless lookups around one shared table.
    /// </summary>
    public static class SysSignalUtils
    {
        /// <summary>
        /// Keyed by system, then by slot number. Slots differ per system and have gaps: SBAS uses 0
        /// and 4, NavIC 0, 4 and 5, GLCDMA 0, 3 and 4, LBAND only 0, and GAL and GLO 0 to 4. GPS,
        /// QZSS, BDS and both unknown systems use 0 to 5. Names come from Signal member names, so
        /// SignalFreq.Signal parses them back to those members; the unknown systems use "Sl_0" to
        /// "Sl_5" instead. Only Name is set, leaving Id null and Offsets 0. The field is public,
        /// static and writable, and its dictionaries are mutable, so any change is seen by every
        /// user.
        /// </summary>
        public static Dictionary<SatSystem, Dictionary<int, SignalFreq>> DefaultSignals = new Dictionary<SatSystem, Dictionary<int, SignalFreq>>()
                                                                                          {   {
                                                                                                  SatSystem.GPS, new Dictionary<int, SignalFreq>()
                                                                                                              {
                                                                                                                  {
                                                                                                                      0, new SignalFreq(){Name = Signal.CA.ToString()}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      1, new SignalFreq(){Name = Signal.P1.ToString()}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      2, new SignalFreq(){ Name = Signal.P2.ToString()}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      3, new SignalFreq(){ Name = Signal.L2C.ToString()}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      4, new SignalFreq(){ Name = Signal.L5.ToString()}
                                                                                                                  },                                                                                                                 
                                                                                                                  {
                                                                                                                      5, new SignalFreq(){ Name = Signal.L1C.ToString()}
                                                                                                                  }
                                                                                                              }
                                                                                              },
                                                                                              {
                                                                                                  SatSystem.QZSS, new Dictionary<int, SignalFreq>()
                                                                                                              {
                                                                                                                  {
                                                                                                                      0, new SignalFreq() {Name = Signal.CA.ToString()}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      1, new SignalFreq(){Name = Signal.SAIF.ToString()}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      2, new SignalFreq(){Name = Signal.LEX.ToString()}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      3, new SignalFreq(){Name = Signal.L2C.ToString()}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      4, new SignalFreq(){Name = Signal.L5.ToString()}
                                                                                                                  },                                                                                                                 
                                                                                                                  {
                                                                                                                      5, new SignalFreq(){Name = Signal.L1C.ToString()}
                                                                                                                  }
                                                                                                              }
                                                                                              },
                                                                                              {
                                                                                                  SatSystem.SBAS, new Dictionary<int, SignalFreq>()
                                                                                                                {
                                                                                                                    {0, new SignalFreq(){Name = Signal.L1.ToString()}},
                                                                                                                    {4, new SignalFreq(){Name = Signal.L5.ToString()}}
                                                                                                                }
                                                                                              },
                                                                                              {
                                                                                                  SatSystem.GAL, new Dictionary<int, SignalFreq>()
                                                                                                                {
                                                                                                                    {0, new SignalFreq(){Name = Signal.E1.ToString()}},
                                                                                                                    {1, new SignalFreq(){Name = Signal.E5.ToString()}},
                                                                                                                    {2, new SignalFreq(){Name = Signal.E5B.ToString()}},
                                                                                                                    {3, new SignalFreq(){Name = Signal.E6.ToString()}},
                                                                                                                    {4, new SignalFreq(){Name = Signal.E5A.ToString()}}
                                                                                                                }
                                                                                              },
                                                                                              {
                                                                                                  SatSystem.GLO, new Dictionary<int, SignalFreq>()
                                                                                                                 {
                                                                                                                     {
                                                                                                                          0, new SignalFreq(){Name = Signal.CAL1.ToString()}
                                                                                                                     },
                                                                                                                     {
                                                                                                                          1, new SignalFreq(){Name = Signal.P1.ToString()}
                                                                                                                     },
                                                                                                                     {
                                                                                                                          2, new SignalFreq(){Name = Signal.P2.ToString()}
                                                                                                                     },
                                                                                                                     {
                                                                                                                          3, new SignalFreq(){Name = Signal.CAL2.ToString()}
                                                                                                                     },                                                                                                                    
                                                                                                                     {
                                                                                                                          4, new SignalFreq(){Name = Signal.L3.ToString()}
                                                                                                                     }
                                                                                                                 }
                                                                                              },
                                                                                              {
                                                                                                  SatSystem.BDS, new Dictionary<int, SignalFreq>()
                                                                                                                 {
                                                                                                                     {
                                                                                                                          0, new SignalFreq(){Name = Signal.B11.ToString()}
                                                                                                                     },
                                                                                                                     {
                                                                                                                          1, new SignalFreq(){Name = Signal.B12.ToString()}
                                                                                                                     },
                                                                                                                     { 
                                                                                                                          2, new SignalFreq(){Name = Signal.B2.ToString()}
                                                                                                                     },
                                                                                                                     { 
                                                                                                                          3, new SignalFreq(){Name = Signal.B3.ToString()}
                                                                                                                     },                                                                                                                    
                                                                                                                     { 
                                                                                                                          4, new SignalFreq(){Name = Signal.B5A.ToString()}
                                                                                                                     },                                                                                                                    
                                                                                                                     { 
                                                                                                                          5, new SignalFreq(){Name = Signal.B1C.ToString()}
                                                                                                                     }
                                                                                                                 }},
                                                                                              
                                                                                              {
                                                                                                  SatSystem.NavIC, new Dictionary<int, SignalFreq>()
                                                                                                               {
                                                                                                                  {
                                                                                                                      0, new SignalFreq() {Name = Signal.S.ToString()}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      4, new SignalFreq(){Name = Signal.L5.ToString()}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      5, new SignalFreq(){ Name = Signal.L1.ToString() } 
                                                                                                                  }
                                                                                                               }},
                                                                                              {
                                                                                                  SatSystem.LBAND, new Dictionary<int, SignalFreq>()
                                                                                                               {
                                                                                                                  {
                                                                                                                      0, new SignalFreq() {Name = Signal.L1.ToString()}
                                                                                                                  },
                                                                                                               }},
                                                                                              {
                                                                                                  SatSystem.GLCDMA, new Dictionary<int, SignalFreq>()
                                                                                                               {
                                                                                                                  {
                                                                                                                      0, new SignalFreq() {Name = Signal.L1PD.ToString()}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      3, new SignalFreq() {Name = Signal.L2PD.ToString()}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      4, new SignalFreq() {Name = Signal.L3.ToString()}
                                                                                                                  }
                                                                                                               }},
                                                                                              {
                                                                                                  SatSystem.UNKN_0, new Dictionary<int, SignalFreq>()
                                                                                                               {
                                                                                                                  {
                                                                                                                      0, new SignalFreq() {Name = "Sl_0"}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      1, new SignalFreq() {Name = "Sl_1"}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      2, new SignalFreq() {Name = "Sl_2"}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      3, new SignalFreq() {Name = "Sl_3"}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      4, new SignalFreq() {Name = "Sl_4"}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      5, new SignalFreq() {Name = "Sl_5"}
                                                                                                                  }
                                                                                                               }},
                                                                                                { SatSystem.UNKN_255, new Dictionary<int, SignalFreq>()
                                                                                                               {
                                                                                                                  {
                                                                                                                      0, new SignalFreq() {Name = "Sl_0"}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      1, new SignalFreq() {Name = "Sl_1"}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      2, new SignalFreq() {Name = "Sl_2"}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      3, new SignalFreq() {Name = "Sl_3"}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      4, new SignalFreq() {Name = "Sl_4"}
                                                                                                                  },
                                                                                                                  {
                                                                                                                      5, new SignalFreq() {Name = "Sl_5"}
                                                                                                                  }
                                                                                                               }},
                                                                                          };
        /// <summary>
        /// Looks up system, then slotNum, in the given table rather than in DefaultSignals;
        /// slotSignals must not be null. A hit returns the stored SignalFreq, copied since it is a
        /// struct. A miss returns a new SignalFreq with Id null and Offsets 0. Its Name is "Sl_"
        /// plus the slot when SatHelper.IsUnKnownSatSys reports the system unknown, and empty
        /// otherwise, which reads back as NoData. With DefaultSignals, GPS slot 3 gives the L2C
        /// entry, SBAS slot 1 an empty name and UNKN_0 slot 7 "Sl_7".
        /// </summary>
        public static SignalFreq GetSlotSignal(Dictionary<SatSystem, Dictionary<int, SignalFreq>> slotSignals, SatSystem system, int slotNum)
        {
            // Both ContainsKey checks run before indexing, so a system that is present but lacks
            // the slot falls to the default instead of throwing KeyNotFoundException.
            return ((slotSignals.ContainsKey(system) && slotSignals[system].ContainsKey(slotNum)) 
                        ? slotSignals[system][slotNum] 
                        : new SignalFreq { Name = SatHelper.IsUnKnownSatSys(system) ? "Sl_" + slotNum : string.Empty });
        }

        /// <summary>
        /// Resolves the default signal for a system given as SatSystemSpoofEnum. The value is cast
        /// to SatSystem by its number, so it finds whichever SatSystem member has the same
        /// underlying value. If DefaultSignals holds that system and slot, the stored name is
        /// parsed through SignalFreq.Signal. Otherwise NoData comes back, and there is no "Sl_"
        /// fallback as in GetSlotSignal.
        /// </summary>
        public static DorvoTor.Enums.Signal GetDefaultSlotSignal( DorvoTor.Enums.SatSystemSpoofEnum system, int slot)
        {
            var sys = (SatSystem)system;
            // Example: a value that maps to GAL gives E5B for slot 2, but NoData for slot 5
            // because GAL has no slot 5.
            return DefaultSignals.ContainsKey(sys) && DefaultSignals[sys].ContainsKey(slot)
                        ? DefaultSignals[sys][slot].Signal 
                        : DorvoTor.Enums.Signal.NoData;
          }
    }
}

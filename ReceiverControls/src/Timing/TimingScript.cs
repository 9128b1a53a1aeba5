/*
 * Holds two fixed receiver command sequences for timing logging as public static arrays of
 * GreisCommand. StartScript first writes the reference antenna and position entries. It then
 * switches push and rotation logging off, writes the logging, message, destination and header
 * settings, and ends by switching both modes on again. StopScript repeats the same middle part and
 * ends with both modes off. Array order carries meaning: the paths log/push/mode and log/rot/mode
 * each appear twice with different values, so the later entry sets the final state.
 */
using Gnss.Greis;

namespace ReceiverControls.Timing
{
    /// <summary>
    /// No access modifier is given, so the class is internal and can be reached only within this
    /// assembly. Its arrays are static, so no instance is needed.
    /// </summary>
    class TimingScript
    {
        /// <summary>
        /// The "push" and "rot" entries set their modes off before the period, scale, factor,
        /// phase, destination and header entries. The closing "push_mode" and "rot_mole" entries
        /// set the same paths on, so both modes end on. "em_cgg" is the only Mode-type entry and
        /// targets /msg/def. The "pos" and "arp" entries receive the same geodetic string.
        /// </summary>
        public static GreisCommand[] StartScript = new GreisCommand[]{
        new GreisCommand(GreisCommandType.Param, "ant","ref/ant/id","\"JAV_GRANT-G3T NONE\""),
        new GreisCommand(GreisCommandType.Param, "pos","ref/pos//geo","{W84,N55d47m55.267261s,E37d31m14.352703s,380}"),
        new GreisCommand(GreisCommandType.Param, "arp","ref/arp//geo","{W84,N55d47m55.267261s,E37d31m14.352703s,380}"),
        new GreisCommand(GreisCommandType.Param, "sync","raw/time/sync","steady"),
        new GreisCommand(GreisCommandType.Param, "fixpos","pos/clk/fixpos","y"),
        new GreisCommand(GreisCommandType.Param, "push","log/push/mode","off"),
        new GreisCommand(GreisCommandType.Param, "rot","log/rot/mode","off"),
        new GreisCommand(GreisCommandType.Param, "rot_period","log/rot/sc/period","60"),
        new GreisCommand(GreisCommandType.Param, "scales","log/rot/sc/scales/1","cggtts"),
        new GreisCommand(GreisCommandType.Param, "factors","log/rot/sc/factors/1","16"),
        new GreisCommand(GreisCommandType.Param, "phases","log/rot/sc/phases/1","-120"),
        new GreisCommand(GreisCommandType.Param, "log_period","log/b/sc/period","30"),
        new GreisCommand(GreisCommandType.Mode, "em_cgg","/msg/def","/msg/telneren/cgg:{0,0,1,0x1c}"),
        new GreisCommand(GreisCommandType.Param, "host","log/push/dest/a/host","cggtts:"),
        new GreisCommand(GreisCommandType.Param, "dest_files","log/push/dest/a/files","0x2"),
        new GreisCommand(GreisCommandType.Param, "hdrs","timing/cggtts/hdrs/1","COMMENTS=FOR TEST,REF=XXX"),
        new GreisCommand(GreisCommandType.Param, "pre","log/b/name/pre","cgg"),
        new GreisCommand(GreisCommandType.Param, "out","out/elm/cur/file/b","0"),
        new GreisCommand(GreisCommandType.Param, "imp","log/imp","0x2"),
        new GreisCommand(GreisCommandType.Param, "rmold","log/rot/rmold","on"),
        new GreisCommand(GreisCommandType.Param, "push_mode","log/push/mode","on"),
        new GreisCommand(GreisCommandType.Param, "rot_mole","log/rot/mode","on")
        };

        /// <summary>
        /// Same commands as StartScript without the first three (antenna id, reference position,
        /// ARP), so the receiver's reference settings are left as they are. Unlike StartScript, it
        /// ends by setting the push and rotation modes off.
        /// </summary>
        public static GreisCommand[] StopScript = new GreisCommand[]{
        new GreisCommand(GreisCommandType.Param, "sync","raw/time/sync","steady"),
        new GreisCommand(GreisCommandType.Param, "fixpos","pos/clk/fixpos","y"),
        new GreisCommand(GreisCommandType.Param, "push","log/push/mode","off"),
        new GreisCommand(GreisCommandType.Param, "rot","log/rot/mode","off"),
        new GreisCommand(GreisCommandType.Param, "rot_period","log/rot/sc/period","60"),
        new GreisCommand(GreisCommandType.Param, "scales","log/rot/sc/scales/1","cggtts"),
        new GreisCommand(GreisCommandType.Param, "factors","log/rot/sc/factors/1","16"),
        new GreisCommand(GreisCommandType.Param, "phases","log/rot/sc/phases/1","-120"),
        new GreisCommand(GreisCommandType.Param, "log_period","log/b/sc/period","30"),
        new GreisCommand(GreisCommandType.Mode, "em_cgg","/msg/def","/msg/telneren/cgg:{0,0,1,0x1c}"),
        new GreisCommand(GreisCommandType.Param, "host","log/push/dest/a/host","cggtts:"),
        new GreisCommand(GreisCommandType.Param, "dest_files","log/push/dest/a/files","0x2"),
        new GreisCommand(GreisCommandType.Param, "hdrs","timing/cggtts/hdrs/1","COMMENTS=FOR TEST,REF=XXX"),
        new GreisCommand(GreisCommandType.Param, "pre","log/b/name/pre","cgg"),
        new GreisCommand(GreisCommandType.Param, "out","out/elm/cur/file/b","0"),
        new GreisCommand(GreisCommandType.Param, "imp","log/imp","0x2"),
        new GreisCommand(GreisCommandType.Param, "rmold","log/rot/rmold","on"),
        new GreisCommand(GreisCommandType.Param, "push_mode","log/push/mode","off"),
        new GreisCommand(GreisCommandType.Param, "rot_mole","log/rot/mode","off")
        };

    }
}

/*
 * Defines two enums for connection handling: one for the kinds of acceptor and one for the working
 * mode of a GNSS session. Each session mode carries a LocalizedEnum attribute, whose resource key
 * gives its display name. Values after the first are numbered implicitly, so reordering members
 * changes their numbers.
 */
using Utilities;

namespace Gnss
{
    public enum AcceptorType
    {
        ParameterSingle = 0,
        ParameterList,
        File,
        MessageStream,
        Exclusive,
    }

    public enum GnssSessionMode
    {
        /// <summary>
        /// Cmd is 0, so a GnssSessionMode field that was never set reads as Cmd. Cmd and Idle have
        /// an empty resource key.
        /// </summary>
        [LocalizedEnum("")]
        Cmd = 0,
        [LocalizedEnum("FileTransferingString", NameResourceType = typeof(LocalResources.Properties.Resources))]
        File,
        [LocalizedEnum("MessageStreamString", NameResourceType = typeof(LocalResources.Properties.Resources))]
        MessageStream,
        [LocalizedEnum("LockedString", NameResourceType = typeof(LocalResources.Properties.Resources))]
        Exclusive,
        [LocalizedEnum("")]
        Idle,
        [LocalizedEnum("DaisyChainModeString", NameResourceType = typeof(LocalResources.Properties.Resources))]
        DaisyChain,
        [LocalizedEnum("GreisCommandsString", NameResourceType = typeof(LocalResources.Properties.Resources))]
        Manual,
        [LocalizedEnum("RealtimeLogging", NameResourceType = typeof(LocalResources.Properties.Resources))]
        RealTimeLog,
    }
}

/*
 * Lists the states of receiver interaction with LocalizedEnum labels, numbered from 0 in
 * declaration order.
 */
using LocalResources.Properties;
using Utilities;

namespace NetInterfaces
{
    /// <summary>
    /// States of receiver interactions with other objects
    /// </summary>
    public enum ReceiverState
    {
        [LocalizedEnum("GridViewColumn253", NameResourceType = typeof (Resources))] 
        Connected,
        [LocalizedEnum("Disconnected", NameResourceType = typeof (Resources))] 
        Disconnected,
        /// <summary>
        /// None is 2, not 0, so a ReceiverState field that is never assigned defaults to Connected.
        /// </summary>
        [LocalizedEnum("")] 
        None,
        [LocalizedEnum("ErrorString", NameResourceType = typeof (Resources))] 
        Error,
        [LocalizedEnum("LockedString", NameResourceType = typeof (Resources))] 
        Locked,
        [LocalizedEnum("ReceiverBusyString", NameResourceType = typeof (Resources))]
        Busy,
    }
}

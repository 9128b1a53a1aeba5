/*
 * Lists the modem states shown in the view, each tied to a LocalizedEnum label key, most of them
 * in the Resources type. Values are implicit and follow declaration order, so None is 0, Error is
 * 1 and ResetToDefault is 21. Inserting a member shifts every value after it, which matters
 * wherever a state is stored or compared as a number.
 */
using LocalResources.Properties;
using Utilities;

namespace NetInterfaces
{
    /// <summary>
    /// Modem State for view
    /// </summary>
    public enum ModemState
    {
        /// <summary>
        /// None is the default value of the enum and the only member with no resource type.
        /// </summary>
        [LocalizedEnum("")] 
        None,
        [LocalizedEnum("ErrorString", NameResourceType = typeof (Resources))] 
        Error,
        [LocalizedEnum("ConfiguredString", NameResourceType = typeof (Resources))] 
        Configured,
        [LocalizedEnum("PairedString", NameResourceType = typeof (Resources))] 
        Paired,
        [LocalizedEnum("UnpairedString", NameResourceType = typeof (Resources))] 
        Unpaired,
        [LocalizedEnum("PairingProcessString", NameResourceType = typeof (Resources))] 
        Pairing,
        [LocalizedEnum("UnpairingProcessString", NameResourceType = typeof (Resources))] 
        Unpairing,
        [LocalizedEnum("WaitingForLoginString", NameResourceType = typeof (Resources))] 
        WaitingForLogin,
        /// <summary>
        /// WaitingForAnswer uses the generic Waiting label key rather than a dedicated string.
        /// </summary>
        [LocalizedEnum("Waiting", NameResourceType = typeof (Resources))] 
        WaitingForAnswer,
        [LocalizedEnum("Hyperlink323", NameResourceType = typeof (Resources))] 
        Rebooting,
        [LocalizedEnum("FwUpdatedString", NameResourceType = typeof (Resources))] 
        FwUpdated,
        [LocalizedEnum("McuUpdatedString", NameResourceType = typeof (Resources))] 
        McuUpdated,
        [LocalizedEnum("InnerString", NameResourceType = typeof (Resources))] 
        Inner,
        [LocalizedEnum("McuUpdatingString", NameResourceType = typeof (Resources))] 
        McuUpdating,
        [LocalizedEnum("RadioUpdatingString", NameResourceType = typeof (Resources))] 
        RadioUpdating,
        [LocalizedEnum("GetInfoString", NameResourceType = typeof (Resources))] 
        GetInfo,
        [LocalizedEnum("InfoString", NameResourceType = typeof (Resources))] 
        Info,
        [LocalizedEnum("DisconnectingString", NameResourceType = typeof (Resources))] 
        Disconnecting,
        [LocalizedEnum("SwitchingModemString", NameResourceType = typeof (Resources))] 
        SwitchModem,
        [LocalizedEnum("SetRouteModemString", NameResourceType = typeof (Resources))] 
        SetRoute,
        [LocalizedEnum("FirmwareDownloading", NameResourceType = typeof(Resources))] 
        FwDownloading,
        /// <summary>
        /// Last member, with value 21; states appended after it leave the earlier values unchanged.
        /// </summary>
        [LocalizedEnum("JLinkResetString", NameResourceType = typeof(Resources))] 
        ResetToDefault
    }
}

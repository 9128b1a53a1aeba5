/*
 * Lists what is being done while a receiver parameter request waits for its reply, each with a
 * LocalizedEnum label key. Values follow declaration order, from None at 0 to Set at 11, and the
 * trailing alias names reuse those values rather than adding new ones.
 */
using LocalResources.Properties;
using Utilities;

namespace NetInterfaces
{
    /// <summary>
    /// Детализация запросов ситуации во время
    /// ожидания ответа на запрос.
    /// </summary>
    public enum RcParameterAction
    {
        [LocalizedEnum("")] 
        None,
        [LocalizedEnum("ParamsReceivingString", NameResourceType = typeof (Resources))] 
        ParamsReceiving,
        [LocalizedEnum("RefreshReadonlyString", NameResourceType = typeof (Resources))] 
        ParamsRefresh,
        [LocalizedEnum("Saving", NameResourceType = typeof (Resources))] 
        ParamsSave,
        [LocalizedEnum("SaveConfigurationString", NameResourceType = typeof (Resources))] 
        SaveConfig,
        [LocalizedEnum("LoadConfigurationString", NameResourceType = typeof (Resources))] 
        LoadConfig,
        [LocalizedEnum("IPhoneAdHockString", NameResourceType = typeof (Resources))] 
        IPhoneAdHocConfig,
        [LocalizedEnum("DmString", NameResourceType = typeof (Resources))] 
        Dm,
        [LocalizedEnum("DmAllString", NameResourceType = typeof (Resources))] 
        DmAll,
        [LocalizedEnum("EmString", NameResourceType = typeof (Resources))] 
        Em,
        /// <summary>
        /// Get and Set give no resource type, unlike the members before them.
        /// </summary>
        [LocalizedEnum("Reading")]
        Get,
        [LocalizedEnum("Applying")]
        Set,

        // Names callers use for the values above; each carries the same label.
        [LocalizedEnum("ParamsReceivingString", NameResourceType = typeof (Resources))]
        Loading = ParamsReceiving,
        /// <summary>
        /// Each alias equals its target, so Loading is 1, Updating 2, Saving 3, SavingConf 4,
        /// LoadingConf 5 and SettingWifi 6; a switch cannot list an alias and its target as
        /// separate cases.
        /// </summary>
        [LocalizedEnum("RefreshReadonlyString", NameResourceType = typeof (Resources))]
        Updating = ParamsRefresh,
        [LocalizedEnum("Saving", NameResourceType = typeof (Resources))]
        Saving = ParamsSave,
        [LocalizedEnum("SaveConfigurationString", NameResourceType = typeof (Resources))]
        SavingConf = SaveConfig,
        [LocalizedEnum("LoadConfigurationString", NameResourceType = typeof (Resources))]
        LoadingConf = LoadConfig,
        /// <summary>
        /// SettingWifi equals IPhoneAdHocConfig and repeats that member's label key.
        /// </summary>
        [LocalizedEnum("IPhoneAdHockString", NameResourceType = typeof (Resources))]
        SettingWifi = IPhoneAdHocConfig
    }
}

/*
 * Pairing progress states, and the status value that pairing processors publish to their
 * observers.
 */
using Communication.Radio;
using Utilities;
using LocalResources.Properties;

namespace Controllers.Processors
{
    public enum PairingState
    {
        /// <summary>
        /// Completed and Ready both name the ConfiguredString resource key, while Error and Timeout
        /// carry no LocalizedEnum attribute.
        /// </summary>
        [LocalizedEnum("")]
        None,
        [LocalizedEnum("ConfiguredString", NameResourceType = typeof(Resources))]
        Completed,
        Error,
        Timeout,
        [LocalizedEnum("ConfiguringString", NameResourceType = typeof(Resources))]
        Configuring,
        [LocalizedEnum("BluetoothProgrammingString", NameResourceType = typeof(Resources))]
        BltProgramm,
        [LocalizedEnum("ConfiguredString", NameResourceType = typeof(Resources))]
        Ready
    }

    public interface IPairingStatus
    {
        PairingState ModemState { get; }
        bool IsChecking { get; }
        /// <summary>
        /// Pairing and Command can be set, while ModemState and IsChecking are read-only.
        /// </summary>
        bool Pairing { get; set; }
        ModemCommands Command { get; set; }
    }
}

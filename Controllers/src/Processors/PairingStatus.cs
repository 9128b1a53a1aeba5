using Communication.Radio;

namespace Controllers.Processors
{
    /// <summary>
    /// One pairing progress notice: the step's state and command, or a check in progress.
    /// </summary>
    public class PairingStatus : IPairingStatus
    {
        public PairingState ModemState { get; set; }

        public bool IsChecking { get; set; }

        public bool Pairing { get; set; }

        public ModemCommands Command { get; set; }
    }
}

namespace Communication.Radio
{
    /// <summary>
    /// Command set of one modem model and the order of its pairing steps.
    /// </summary>
    public interface IModemCommander
    {
        ModemType Model { get; }

        bool IsNeedReboot { get; }

        ModemCommand GetCommand(ModemCommands command);

        ModemCommands PairingNextCommand(ModemCommands lastCommand, bool pairing);

        bool IsPairIntermediate(ModemCommands command);
    }
}

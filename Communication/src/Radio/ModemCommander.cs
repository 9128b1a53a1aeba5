using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Communication.Radio
{
    /// <summary>
    /// Base of the modem command sets: subclasses fill Commands in their constructors.
    /// </summary>
    public abstract class ModemCommander : IModemCommander
    {
        protected IDictionary<ModemCommands, ModemCommand> Commands { get; } = new Dictionary<ModemCommands, ModemCommand>();

        /// <summary>Any reply, even an empty one, completes the command.</summary>
        protected Regex AnyAnswer { get; } = new Regex(@"[\s\S]*");

        /// <summary>The reboot is over once the modem prints a full line.</summary>
        protected Regex ValidRebootAnswer { get; } = new Regex("\r\n$");

        /// <summary>The upload is over once the modem prints a full line.</summary>
        protected Regex ValidUploadAnswer { get; } = new Regex("\r\n$");

        protected string EmptyAnswer { get; } = string.Empty;

        public abstract ModemType Model { get; }

        public virtual bool IsNeedReboot { get { return false; } }

        /// <summary>
        /// Null for a step this modem has no command for.
        /// </summary>
        public ModemCommand GetCommand(ModemCommands command)
        {
            ModemCommand modemCommand;
            return Commands.TryGetValue(command, out modemCommand) ? modemCommand : null;
        }

        /// <summary>
        /// Models without a pairing chain end at once.
        /// </summary>
        public virtual ModemCommands PairingNextCommand(ModemCommands lastCommand, bool pairing)
        {
            return ModemCommands.None;
        }

        public virtual bool IsPairIntermediate(ModemCommands command)
        {
            return false;
        }
    }
}

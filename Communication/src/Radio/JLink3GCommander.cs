using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Communication.Radio
{
    /// <summary>
    /// Login commands of the JLink 3G/LTE modem's console.
    /// </summary>
    public class JLink3GCommander
    {
        /// <summary>
        /// A reply is complete once it shows a prompt or a login failure.
        /// </summary>
        private static readonly Regex Prompt = new Regex("login:|Password:|~#|Login incorrect|Login timed out");

        private readonly IDictionary<ModemCommands, ModemCommand> _commands = new Dictionary<ModemCommands, ModemCommand>
        {
            {ModemCommands.JLinkPrompt, new ModemCommand {Command = "\n", ValidAnswer = Prompt, AnswerOk = string.Empty, Timeout = 5000}},
            {ModemCommands.JLinkUser, new ModemCommand {Command = Constants.JLinkUser + "\n", ValidAnswer = Prompt, AnswerOk = string.Empty, Timeout = 5000}},
            // A wrong password is reported only after the console's delay, hence the longer wait.
            {ModemCommands.JLinkPassword, new ModemCommand {Command = Constants.JLinkPassword + "\n", ValidAnswer = Prompt, AnswerOk = string.Empty, Timeout = 10000}}
        };

        /// <summary>
        /// Null for a step with no command (None).
        /// </summary>
        public ModemCommand GetCommand(ModemCommands command)
        {
            ModemCommand modemCommand;
            return _commands.TryGetValue(command, out modemCommand) ? modemCommand : null;
        }

        /// <summary>
        /// The step that moves the login on from the given state; final states have none.
        /// </summary>
        public ModemCommands AuthNextCommand(LoginState state)
        {
            switch (state)
            {
                case LoginState.None: return ModemCommands.JLinkPrompt;
                case LoginState.WaitLogin: return ModemCommands.JLinkUser;
                case LoginState.WaitPassword: return ModemCommands.JLinkPassword;
                default: return ModemCommands.None;
            }
        }
    }
}

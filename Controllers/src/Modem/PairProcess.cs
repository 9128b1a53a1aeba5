using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Communication.Radio;
using Controllers.Processors;
using Utilities;

namespace Controllers.Modem
{
    /// <summary>
    /// Runs the modem's pairing (or unpairing) command chain, which starts after command mode is
    /// on: each good answer moves to the next command (Configuring), the last one ends in
    /// Completed, and a missing or wrong answer ends in Error.
    /// </summary>
    public class PairProcess : ModemStateProcessor<PairingState, PairingSymbol>
    {
        private static readonly PairingState[] States = Enum.GetValues(typeof(PairingState)).Cast<PairingState>().ToArray();
        private static readonly PairingSymbol[] Symbols = Enum.GetValues(typeof(PairingSymbol)).Cast<PairingSymbol>().ToArray();
        private static readonly PairingState[] Final = {PairingState.Completed, PairingState.Error, PairingState.Timeout};

        private static readonly Transition<PairingState, PairingSymbol>[] Delta =
        {
            new Transition<PairingState, PairingSymbol>(PairingState.None, PairingSymbol.Next, PairingState.Configuring),
            new Transition<PairingState, PairingSymbol>(PairingState.None, PairingSymbol.Ok, PairingState.Completed),
            new Transition<PairingState, PairingSymbol>(PairingState.None, PairingSymbol.Error, PairingState.Error),
            new Transition<PairingState, PairingSymbol>(PairingState.Configuring, PairingSymbol.Next, PairingState.Configuring),
            new Transition<PairingState, PairingSymbol>(PairingState.Configuring, PairingSymbol.Ok, PairingState.Completed),
            new Transition<PairingState, PairingSymbol>(PairingState.Configuring, PairingSymbol.Error, PairingState.Error)
        };

        private readonly IModemCommander _commander = new AwModemCommander();
        private ModemCommand _sent;

        public PairProcess(IModemSession session)
            : base(new DeterministicFSM<PairingState, PairingSymbol>(States, Symbols, Delta, PairingState.None, Final), session)
        {
        }

        /// <summary>
        /// True to pair, false to unpair.
        /// </summary>
        public bool Pairing { get; set; }

        /// <summary>
        /// Bluetooth address of the receiver; it is sent without colons.
        /// </summary>
        public string DestAddr { get; set; }

        public string BltPin { get; set; }

        /// <summary>
        /// The step last sent; CmdOn before the chain starts.
        /// </summary>
        public ModemCommands LastCommand { get; private set; }

        /// <summary>
        /// Runs the chain from its start, so the same object can pair and then unpair.
        /// </summary>
        public new Task<PairingState> Process()
        {
            LastCommand = ModemCommands.CmdOn;
            InitStateMachine(PairingState.None);
            return base.Process();
        }

        public override ModemCommand GetNextCommand(PairingState state)
        {
            LastCommand = _commander.PairingNextCommand(LastCommand, Pairing);
            var command = _commander.GetCommand(LastCommand);
            string text = command.Command;
            if (LastCommand == ModemCommands.BtPin)
            {
                text = string.Format(CultureInfo.InvariantCulture, text, BltPin);
            }
            else if (LastCommand == ModemCommands.Dstaddr)
            {
                text = string.Format(CultureInfo.InvariantCulture, text, (DestAddr ?? string.Empty).Replace(":", string.Empty));
            }
            // A copy, so the commander's shared command keeps its format text.
            _sent = new ModemCommand
            {
                Command = text,
                AnswerOk = command.AnswerOk,
                ValidAnswer = command.ValidAnswer,
                Timeout = command.Timeout
            };
            return _sent;
        }

        protected override PairingSymbol GetSymbol(ModemAnswer answer)
        {
            if (!ModemSession.IsOk(_sent, answer))
                return PairingSymbol.Error;
            return _commander.PairingNextCommand(LastCommand, Pairing) == ModemCommands.None
                ? PairingSymbol.Ok
                : PairingSymbol.Next;
        }
    }
}

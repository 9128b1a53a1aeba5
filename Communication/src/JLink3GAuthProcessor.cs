/*
 * Runs a login over a modem session as a deterministic state machine. Each answer is reduced to a
 * symbol, the symbol moves the login state, and each state yields the next command from the
 * commander. The machine starts at None and ends at Incorrect, Timeout or Logged. Reading the
 * "root@jlink:~#" prompt also sets Lte.
 */
using System;
using System.Linq;
using Communication.Radio;
using Utilities;

namespace Communication {
    public class JLink3GAuthProcessor : ModemStateProcessor<LoginState, String> {
        public bool Lte { get; private set; }
        private JLink3GCommander _commander = new JLink3GCommander();
        /// <summary>
        /// From None, any known answer jumps straight to its state. From WaitLogin and WaitPassword
        /// there are only forward moves or moves to an end state. "root@jlink:~#" leads to Logged
        /// from None and WaitPassword, but has no entry from WaitLogin.
        /// </summary>
        private static Transition<LoginState, String>[] _delta = {new Transition<LoginState, String>(LoginState.None, "jlink3g login:", LoginState.WaitLogin), new Transition<LoginState, String>(LoginState.None, "Password:", LoginState.WaitPassword), new Transition<LoginState, String>(LoginState.None, "root@jlink3g:~#", LoginState.Logged), new Transition<LoginState, String>(LoginState.None, "Login incorrect", LoginState.Incorrect), new Transition<LoginState, String>(LoginState.None, "Login timed out", LoginState.Timeout), new Transition<LoginState, String>(LoginState.WaitLogin, "Password:", LoginState.WaitPassword), new Transition<LoginState, String>(LoginState.WaitLogin, "root@jlink3g:~#", LoginState.Logged), new Transition<LoginState, String>(LoginState.WaitLogin, "Login incorrect", LoginState.Incorrect), new Transition<LoginState, String>(LoginState.WaitLogin, "Login timed out", LoginState.Timeout), new Transition<LoginState, String>(LoginState.WaitPassword, "root@jlink3g:~#", LoginState.Logged), new Transition<LoginState, String>(LoginState.WaitPassword, "Login incorrect", LoginState.Incorrect), new Transition<LoginState, String>(LoginState.WaitPassword, "Login timed out", LoginState.Timeout),new Transition<LoginState, String>(LoginState.WaitPassword, "root@jlink:~#", LoginState.Logged),new Transition<LoginState, String>(LoginState.None, "jlink login:", LoginState.WaitLogin),new Transition<LoginState, String>(LoginState.None, Radio.Constants.JLinkLogin, LoginState.WaitLogin),new Transition<LoginState, String>(LoginState.None, "root@jlink:~#", LoginState.Logged)};
        /// <summary>
        /// Every LoginState value counts as a state of the machine.
        /// </summary>
        private static LoginState[] _q = Enum.GetValues(typeof (LoginState)).Cast<LoginState>().ToArray();
        private static LoginState[] _f = {LoginState.Incorrect, LoginState.Timeout, LoginState.Logged};
        private static String[] _sigma = {"root@jlink3g:~#", "jlink3g login:", "Password:", "Login incorrect", "Password:", "Login timed out", "root@jlink:~#", "jlink login:", Radio.Constants.JLinkLogin};

        public JLink3GAuthProcessor(IModemSession session) : base(new DeterministicFSM<LoginState, String>(_q, _sigma, _delta, LoginState.None, _f), session) {}

        /// <summary>
        /// Lets a caller supply its own alphabet and transitions while keeping the default states,
        /// the start state None and the end states.
        /// </summary>
        public JLink3GAuthProcessor(IModemSession session, string[] sigma, Transition<LoginState, string>[] delta)
            : base(new DeterministicFSM<LoginState, string>(_q, sigma, delta, LoginState.None, _f), session) {
        }

        public void InitProcessor(ModemAnswer firstAnswer) {
            // Only a first answer that moves the machine out of None restarts it in that state.
            // Otherwise InitStateMachine is not called.
            LoginState initialState = GetInitialState(firstAnswer);
            if (initialState != LoginState.None)
            {
                InitStateMachine(initialState);
            }
        }
        public override ModemCommand GetNextCommand(LoginState state) {
            // Two steps: the commander picks the command for the state, then builds the
            // ModemCommand for it.
            return _commander.GetCommand(_commander.AuthNextCommand(state));
        }

        protected override String GetSymbol(ModemAnswer result) {
            return GetSymbolFromAnswer(result);
        }

        /// <summary>
        /// "Login timed out" is checked first, so it wins over a prompt that arrives in the same
        /// answer, and "Login incorrect" wins over the login prompt that follows it. Otherwise the
        /// result is the last non-empty line, trimmed, e.g. "jlink3g login:".
        /// </summary>
        protected virtual string GetSymbolFromAnswer(ModemAnswer result) {
            if (result.Answer.Contains("Login timed out"))
            {
                return "Login timed out";
            }
            // Checked before "Login incorrect", so an answer holding both sets Lte and counts as
            // the shell prompt.
            if (result.Answer.Contains("root@jlink:~#"))
            {
                // Lte is only ever set to true, here, so once set it stays true for the life of
                // the processor.
                Lte = true;
                return "root@jlink:~#";
            }
            if (result.Answer.Contains("Login incorrect"))
            {
                return "Login incorrect";
            }
            // Example: "abc\r\njlink3g login: " trims to a text whose last '\n'-separated part is
            // "jlink3g login:". Inner lines keep their '\r', but the last line is trimmed again.
            return result.Answer.Trim().Split('\n').Last().Trim();
        }

        public LoginState GetInitialState(ModemAnswer result) {
            // May set Lte as a side effect; the state is the one reached from None on this symbol.
            string symbol = GetSymbolFromAnswer(result);
            return GetState(LoginState.None, symbol);
        }
    }
}

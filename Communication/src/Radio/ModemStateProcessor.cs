using System.Threading.Tasks;
using Utilities;

namespace Communication.Radio
{
    /// <summary>
    /// State processor whose steps are modem commands: each step sends the command for the
    /// current state and turns the modem's answer into the symbol that picks the next state.
    /// </summary>
    public abstract class ModemStateProcessor<TState, TSymbol> : StateProcessor<TState, TSymbol>
    {
        protected IModemSession Session { get; }

        protected ModemStateProcessor(DeterministicFSM<TState, TSymbol> stateMachine, IModemSession session)
            : base(stateMachine)
        {
            Session = session;
        }

        public abstract ModemCommand GetNextCommand(TState state);

        protected abstract TSymbol GetSymbol(ModemAnswer answer);

        public override async Task<TSymbol> PermitNextStep(TState state)
        {
            var answer = await Session.SendCommand(GetNextCommand(state));
            return GetSymbol(answer);
        }
    }
}

using System;
using System.Threading.Tasks;

namespace Utilities
{
    public abstract class StateProcessor<T1, T2>: IStateProcessor<T1,T2>
    {
        private DeterministicFSM<T1, T2> _stateMachine;

        public StateProcessor(DeterministicFSM<T1, T2> stateMachine)
        {
            _stateMachine = stateMachine;
        }           
                                            
        protected virtual void InitStateMachine(T1 initialState)
        {
            _stateMachine.AddInitialState(initialState);
        }

        /// <summary>
        /// Steps until a final state. Each step asks PermitNextStep for a symbol, follows the
        /// transition and recurses, adding one await level per step. It throws DravirixNetException
        /// when no transition fits.
        /// </summary>
        public async Task<T1> Process()
        {                            
            var currentState = _stateMachine.InitialState;

            if (_stateMachine.IsFinal(currentState))
                return currentState;

            var symbol = await PermitNextStep(currentState);

            var endState = GetState(currentState, symbol);
            
            // The machine's initial state doubles as the current state, so State shows progress
            // and a later Process call resumes from there.
            InitStateMachine(endState);

            return await Process();
        }

        public abstract Task<T2> PermitNextStep(T1 state);

        protected T1 GetState(T1 state, T2 symbol)
        {
            var currentTransition = _stateMachine.FindTransitition(state, symbol);

            if (currentTransition == null)
                throw new DravirixNetException("No transitions for current state " + state + " and symbol " + symbol);

            return currentTransition.EndState;
        }

        public T1 State => _stateMachine.InitialState;
    }
}

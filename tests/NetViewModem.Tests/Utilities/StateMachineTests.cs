using System.Collections.Generic;
using System.Threading.Tasks;
using Utilities;
using Xunit;

namespace NetViewModem.Tests.UtilitiesTests
{
    public class StateMachineTests
    {
        private enum Login { None, UserSent, PasswordSent, LoggedIn, Failed }

        private static DeterministicFSM<Login, string> CreateMachine()
        {
            var states = new[] { Login.None, Login.UserSent, Login.PasswordSent, Login.LoggedIn, Login.Failed };
            var symbols = new[] { "login:", "password:", "ok", "error" };
            var transitions = new[]
            {
                new Transition<Login, string>(Login.None, "login:", Login.UserSent),
                new Transition<Login, string>(Login.UserSent, "password:", Login.PasswordSent),
                new Transition<Login, string>(Login.PasswordSent, "ok", Login.LoggedIn),
                new Transition<Login, string>(Login.PasswordSent, "error", Login.Failed),
                // Dropped: a second transition for the same state and symbol.
                new Transition<Login, string>(Login.PasswordSent, "ok", Login.Failed),
                // Dropped: the symbol is not in the alphabet.
                new Transition<Login, string>(Login.None, "hello", Login.LoggedIn),
            };
            return new DeterministicFSM<Login, string>(states, symbols, transitions, Login.None, new[] { Login.LoggedIn, Login.Failed });
        }

        private class ScriptedProcessor : StateProcessor<Login, string>
        {
            private readonly Queue<string> _replies;

            public ScriptedProcessor(DeterministicFSM<Login, string> machine, params string[] replies) : base(machine)
            {
                _replies = new Queue<string>(replies);
            }

            public override Task<string> PermitNextStep(Login state)
            {
                return Task.FromResult(_replies.Dequeue());
            }
        }

        [Fact]
        public async Task ProcessorStepsToAFinalState()
        {
            var processor = new ScriptedProcessor(CreateMachine(), "login:", "password:", "ok");

            Assert.Equal(Login.LoggedIn, await processor.Process());
            Assert.Equal(Login.LoggedIn, processor.State);
        }

        [Fact]
        public async Task AnUnexpectedReplyStopsTheProcessor()
        {
            var processor = new ScriptedProcessor(CreateMachine(), "login:", "ok");

            await Assert.ThrowsAsync<DravirixNetException>(() => processor.Process());
            Assert.Equal(Login.UserSent, processor.State);
        }

        [Fact]
        public void InvalidOrRepeatedTransitionsAreDropped()
        {
            var machine = CreateMachine();

            Assert.Equal(Login.LoggedIn, machine.FindTransitition(Login.PasswordSent, "ok").EndState);
            Assert.Null(machine.FindTransitition(Login.None, "hello"));
            Assert.True(machine.IsFinal(Login.Failed));
            Assert.False(machine.IsFinal(Login.UserSent));
        }
    }
}

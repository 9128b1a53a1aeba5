using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Communication;
using Communication.Radio;
using Xunit;

namespace NetViewModem.Tests.CommunicationTests
{
    public class ModemTextTests
    {
        /// <summary>
        /// Stand-in for the JLink console: answers each command with the next scripted text.
        /// </summary>
        private class ScriptedModem : IModemSession
        {
            private readonly Queue<string> _answers;

            public ScriptedModem(IEnumerable<string> answers)
            {
                _answers = new Queue<string>(answers);
            }

            public List<string> Sent { get; } = new List<string>();

            public Task<ModemAnswer> SendCommand(ModemCommand command)
            {
                Sent.Add(command.Command);
                return Task.FromResult(new ModemAnswer {Answer = _answers.Dequeue()});
            }

            public string OwnAddress => throw new NotSupportedException();
            public ModemStaticInfo Info => throw new NotSupportedException();
            public ModemType Model => throw new NotSupportedException();
            public bool IsMcu => throw new NotSupportedException();
            public bool IsWaitingReconnect => throw new NotSupportedException();
            public Task<bool> CmdModeOn() => throw new NotSupportedException();
            public Task<bool> CmdModeOff() => throw new NotSupportedException();
            public void SetWaitUsbBltReboot() => throw new NotSupportedException();
            public Task WaitJLinkRebootProcess() => throw new NotSupportedException();
            public Task<bool> GetBltInfo() => throw new NotSupportedException();
        }

        [Theory]
        [InlineData(LoginState.Logged, "root\r\nPassword: ", "\r\nroot@jlink3g:~# ")]
        [InlineData(LoginState.Incorrect, "root\r\nPassword: ", "\r\nLogin incorrect\r\njlink3g login: ")]
        [InlineData(LoginState.Timeout, "root\r\nPassword: ", "\r\nLogin timed out after 60 seconds\r\n")]
        [InlineData(LoginState.Incorrect, "\r\nLogin incorrect\r\njlink login: ")]
        public async Task JLinkLoginReachesFinalState(LoginState expected, params string[] answers)
        {
            var modem = new ScriptedModem(answers);
            var login = new JLink3GAuthProcessor(modem);
            login.InitProcessor(new ModemAnswer {Answer = "\r\nWelcome\r\njlink3g login: "});
            Assert.Equal(LoginState.WaitLogin, login.State);

            Assert.Equal(expected, await login.Process());
            Assert.Equal(new[] {"root\n", "root\n"}.Take(answers.Length), modem.Sent);
        }

        [Fact]
        public void CharChunkHandlerSplitsRepliesAcrossReads()
        {
            var handler = new CharChunkHandler {SplitSymbols = new[] {'\n'}};

            Assert.Equal(new[] {""}, handler.ProcessData(Encoding.ASCII.GetBytes("+INFO AW-")).Data);
            Assert.Equal(new[] {"+INFO AW-6\r", "OK\r", ""}, handler.ProcessData(Encoding.ASCII.GetBytes("6\r\nOK\r\nlog")).Data);
            Assert.Null(handler.ProcessData(new byte[] {0x06}));
            Assert.Equal(new[] {"login:"}, handler.ProcessData(Encoding.ASCII.GetBytes("in: ")).Data);
        }
    }
}

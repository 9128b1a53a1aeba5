using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Communication.Radio;
using Utilities;

namespace Controllers.Modem
{
    /// <summary>
    /// Command link to a radio modem over a text session: each command waits for its reply, and
    /// the reply is the text gathered until it matches the command's ValidAnswer or its Timeout
    /// passes. Commands are sent one at a time.
    /// </summary>
    public class ModemSession : IModemSession
    {
        /// <summary>
        /// A Bluetooth address with or without colons, e.g. "00:11:22:33:44:55" or
        /// "001122334455".
        /// </summary>
        private static readonly Regex BltAddress = new Regex(@"\b(?:[0-9A-Fa-f]{2}:){5}[0-9A-Fa-f]{2}\b|\b[0-9A-Fa-f]{12}\b");

        private readonly CharCommunicationSession _session;
        private readonly IModemCommander _commander;
        private readonly Observable<string> _commandMonitor = new Observable<string>();
        private readonly SemaphoreSlim _exchange = new SemaphoreSlim(1, 1);
        private readonly object _locker = new object();
        private readonly StringBuilder _reply = new StringBuilder();
        private ModemCommand _waiting;
        private TaskCompletionSource<bool> _answered;
        private bool _waitReboot;

        internal ModemSession(CharCommunicationSession session, IModemCommander commander)
        {
            _session = session;
            _commander = commander;
            _session.LinkReplyConsumer(new ActionBlock<IChunk<string>>(chunk => Gather(chunk)));
        }

        public string OwnAddress { get; private set; }

        /// <summary>
        /// Address the modem's Bluetooth link points at, as the modem reports it.
        /// </summary>
        public string DestAddr { get; private set; }

        public ModemStaticInfo Info { get; } = new ModemStaticInfo();

        public ModemType Model
        {
            get { return _commander.Model; }
        }

        public bool IsMcu
        {
            get { return _commander is AwMcuCommander; }
        }

        public bool IsWaitingReconnect { get; private set; }

        public Task<bool> CmdModeOn()
        {
            return Exchange(ModemCommands.CmdOn);
        }

        public Task<bool> CmdModeOff()
        {
            return Exchange(ModemCommands.CmdOff);
        }

        public void SetWaitUsbBltReboot()
        {
            _waitReboot = Model == ModemType.SffUsb || Model == ModemType.UhfUsb;
        }

        /// <summary>
        /// After SetWaitUsbBltReboot on a USB modem, waits up to the reboot timeout for the link
        /// to drop; a dropped link means the modem is rebooting and will reconnect.
        /// </summary>
        public async Task WaitJLinkRebootProcess()
        {
            if (!_waitReboot)
                return;
            _waitReboot = false;
            var timeout = _commander.GetCommand(ModemCommands.Boot).Timeout;
            for (var waited = 0; waited < timeout && _session.IsOpened; waited += 500)
            {
                await Task.Delay(500);
            }
            IsWaitingReconnect = !_session.IsOpened;
        }

        /// <summary>
        /// Reads the modem's name and own address (Info) and the address its Bluetooth link points
        /// at (DstaddrGet); false when either command is not answered.
        /// </summary>
        public async Task<bool> GetBltInfo()
        {
            var info = _commander.GetCommand(ModemCommands.Info);
            var answer = await SendCommand(info);
            if (!IsOk(info, answer))
                return false;
            // The first line that is neither the echoed command nor the final OK names the modem,
            // e.g. "+INFO AW-6" gives "AW-6".
            var name = Lines(answer.Answer).FirstOrDefault(l => l != info.Command.Trim() && l != info.AnswerOk);
            Info.DefaultName = name == null ? string.Empty : Regex.Replace(name, @"^\+INFO:?", string.Empty).Trim();
            var own = BltAddress.Match(answer.Answer);
            OwnAddress = own.Success ? own.Value : string.Empty;

            var dest = _commander.GetCommand(ModemCommands.DstaddrGet);
            answer = await SendCommand(dest);
            if (!IsOk(dest, answer))
                return false;
            var destAddr = BltAddress.Match(answer.Answer);
            DestAddr = destAddr.Success ? destAddr.Value : string.Empty;
            return true;
        }

        /// <summary>
        /// The port the modem carries its data on (PortDataPar); null when the modem does not say.
        /// </summary>
        public async Task<DataInterface?> GetDataInterface()
        {
            var command = _commander.GetCommand(ModemCommands.PortDataPar);
            var answer = await SendCommand(command);
            if (answer.Answer.Contains("UART"))
                return DataInterface.Uart;
            if (answer.Answer.Contains("USB"))
                return DataInterface.Usb;
            if (answer.Answer.Contains("BT"))
                return DataInterface.Bt;
            return null;
        }

        /// <summary>
        /// Routes the modem's data to the port (PortDataSet, named as PortDataPar reports it:
        /// UART, USB or BT) and saves it; false when either command is refused.
        /// </summary>
        public async Task<bool> SetDataInterface(DataInterface dataInterface)
        {
            var set = _commander.GetCommand(ModemCommands.PortDataSet);
            var command = new ModemCommand
            {
                Command = string.Format(System.Globalization.CultureInfo.InvariantCulture, set.Command, dataInterface.ToString().ToUpperInvariant()),
                AnswerOk = set.AnswerOk,
                ValidAnswer = set.ValidAnswer,
                Timeout = set.Timeout
            };
            return IsOk(command, await SendCommand(command)) && await Exchange(ModemCommands.Save);
        }

        public async Task<ModemAnswer> SendCommand(ModemCommand command)
        {
            await _exchange.WaitAsync().ConfigureAwait(false);
            try
            {
                var answered = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                lock (_locker)
                {
                    _reply.Clear();
                    _waiting = command;
                    _answered = answered;
                }
                _commandMonitor.Notify(command.Command);
                // An empty command (WaitUploadAnswer) only waits for the reply.
                if (!string.IsNullOrEmpty(command.Command))
                {
                    _session.Send(command.Command);
                }
                await Task.WhenAny(answered.Task, Task.Delay(command.Timeout)).ConfigureAwait(false);
                lock (_locker)
                {
                    _waiting = null;
                    return new ModemAnswer {Answer = _reply.ToString()};
                }
            }
            finally
            {
                _exchange.Release();
            }
        }

        /// <summary>
        /// Dispose the returned token to stop getting the commands that are sent.
        /// </summary>
        public IDisposable SubscribeCommandObserver(IObserver<string> observer)
        {
            return _commandMonitor.Subscribe(observer);
        }

        /// <summary>
        /// A reply is good when it contains the command's AnswerOk text; an empty AnswerOk accepts
        /// any reply.
        /// </summary>
        internal static bool IsOk(ModemCommand command, ModemAnswer answer)
        {
            return command != null && answer.Answer.Contains(command.AnswerOk);
        }

        private async Task<bool> Exchange(ModemCommands step)
        {
            var command = _commander.GetCommand(step);
            return IsOk(command, await SendCommand(command));
        }

        /// <summary>
        /// Text that comes while no command waits is dropped, and so is a null chunk (a lone ACK).
        /// </summary>
        private void Gather(IChunk<string> chunk)
        {
            lock (_locker)
            {
                if (_waiting == null || chunk == null)
                    return;
                _reply.Append(string.Concat(chunk.Data));
                if (_waiting.ValidAnswer.IsMatch(_reply.ToString()))
                {
                    _answered.TrySetResult(true);
                }
            }
        }

        private static string[] Lines(string text)
        {
            return text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
        }
    }
}

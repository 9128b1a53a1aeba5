using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Constants = Communication.Constants;

namespace Gnss
{
    /// <summary>
    /// Detection on a receiver's TCP port. A port that asks for a login ("login:") gets the logical
    /// port, one that asks for a password ("Password:") gets the password; the prompts come right
    /// after connecting, so the text is watched from the start of the session. A port that shows
    /// no prompt within PromptTimeout needs no login.
    /// </summary>
    public class TcpDetectStrategy : DetectStrategy
    {
        private static readonly TimeSpan PromptTimeout = TimeSpan.FromMilliseconds(300);
        private static readonly TimeSpan LoginTimeout = TimeSpan.FromSeconds(3);
        private const int MaxWatched = 4096;

        private readonly StringBuilder _text = new StringBuilder();
        private readonly SemaphoreSlim _received = new SemaphoreSlim(0);
        private IDisposable _watcher;

        public TcpDetectStrategy(GnssSession session) : base(session)
        {
            var block = new ActionBlock<byte[]>(data =>
            {
                lock (_text)
                    if (_text.Length < MaxWatched) _text.Append(Encoding.ASCII.GetString(data));
                _received.Release();
            });
            _watcher = session.ComnSession.LinkConsumer(block, true);
        }

        public override async Task<bool> DetectDevice()
        {
            if (_watcher != null)
            {
                var loggedIn = await LogIn();
                StopWatching();
                if (!loggedIn) return false;
            }
            return await base.DetectDevice();
        }

        public override Task RestorePort()
        {
            StopWatching();
            return base.RestorePort();
        }

        /// <summary>
        /// Answers the prompts as they come; false only when the receiver refuses the login.
        /// </summary>
        private async Task<bool> LogIn()
        {
            var clock = Stopwatch.StartNew();
            var loginSent = false;
            var passwordSent = false;
            while (clock.Elapsed < LoginTimeout)
            {
                string text;
                lock (_text) text = _text.ToString();
                if (text.Contains(Communication.Constants.IncorrectAnswer))
                {
                    Session.Error = text.Split('\n').First(l => l.Contains(Communication.Constants.IncorrectAnswer)).Trim();
                    return false;
                }
                if (text.Contains(Communication.Constants.ConfirmAnswer)) return true;
                if (!passwordSent && text.Contains(Communication.Constants.PasswordAnswer))
                {
                    passwordSent = true;
                    Session.ComnSession.Password();
                }
                else if (!loginSent && text.Contains(Communication.Constants.LoginAnswer))
                {
                    loginSent = true;
                    Session.ComnSession.Login();
                }
                // No prompt in time, or the port went quiet after the answers: go on.
                if (!loginSent && !passwordSent && clock.Elapsed >= PromptTimeout) return true;
                if (!await _received.WaitAsync(PromptTimeout)) return true;
            }
            return true;
        }

        private void StopWatching()
        {
            _watcher?.Dispose();
            _watcher = null;
        }
    }
}

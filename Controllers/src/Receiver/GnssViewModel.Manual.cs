using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Controllers.Terminal;
using Gnss;
using Utilities;

namespace Controllers.Receiver
{
    /// <summary>
    /// The GREIS console on one of the receiver's own sessions (ManualCaptured).
    /// </summary>
    public partial class GnssViewModel
    {
        private ITargetBlock<byte[]> _manualTarget;

        /// <summary>
        /// Locks the session for the console (Manual) and hands its link's data to the returned
        /// terminal, which sends on the same link; a session captured before is freed first.
        /// Null when the receiver does not hold the session.
        /// </summary>
        public async Task<TerminalViewModel> CaptureManualAsync(UUID uuid)
        {
            await ReleaseManualAsync();
            var session = await LockChannelAsync(uuid, GnssSessionMode.Manual);
            if (session == null) return null;
            var transport = session.ComnSession.Transport;
            _manualTarget = transport.Target;
            ManualCaptured = session;
            return new TerminalViewModel(new TerminalSession(transport));
        }

        /// <summary>
        /// Gives the captured session its data back and returns it to the commands.
        /// </summary>
        public async Task ReleaseManualAsync()
        {
            var session = ManualCaptured;
            if (session == null) return;
            session.ComnSession.Transport.Target = _manualTarget;
            _manualTarget = null;
            await UnlockChannel(session);
        }
    }
}

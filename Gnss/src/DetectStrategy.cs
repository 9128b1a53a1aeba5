using System.Linq;
using System.Threading.Tasks;
using Communication.Transport;
using Gnss.Greis;
using Constants = Communication.Constants;

namespace Gnss
{
    /// <summary>
    /// Detection on a port that needs no set-up (USB, Bluetooth, raw TCP, plain serial): stop what
    /// the port may be sending, then read the receiver's identity. Each step waits only as long as
    /// its commands' own timeout, so a port without a receiver fails fast.
    /// </summary>
    public class DetectStrategy : IDetectStrategy
    {
        public DetectStrategy(GnssSession session)
        {
            Session = session;
        }

        protected GnssSession Session { get; }

        protected TransportBase Transport => Session.ComnSession.Transport;

        public virtual async Task<bool> DetectDevice()
        {
            Session.Send(Communication.Constants.InitCommand);
            return await ReadIdentity();
        }

        /// <summary>
        /// Stops every message ordered on the port, so the receiver is left as it was found.
        /// </summary>
        public virtual Task RestorePort()
        {
            Session.Send(Communication.Constants.CloseCommand);
            return Task.FromResult(0);
        }

        /// <summary>
        /// Reads id, model, serial and versions (GreisParamUtilities.MainInfoPacket) and fills the
        /// session's Id, Model, Main and Board. False when no id comes back; a failure of the
        /// transport itself goes to the session's Error.
        /// </summary>
        protected async Task<bool> ReadIdentity()
        {
            var replies = await Request(GreisParamUtilities.MainInfoPacket);
            var id = Value(replies, "id");
            if (string.IsNullOrEmpty(id))
            {
                if (!string.IsNullOrEmpty(Transport.Error)) Session.Error = Transport.Error.Trim();
                return false;
            }
            Session.Id = id;
            Session.Model = Value(replies, "model");
            Session.Main = Value(replies, "main");
            Session.Board = Value(replies, "board");
            return true;
        }

        /// <summary>
        /// Sends the commands at once and waits for all replies up to the longest command timeout;
        /// null on timeout.
        /// </summary>
        protected Task<IGreisReply[]> Request(params IGreisCommand[] commands)
        {
            return Session.GetReplyAsync(string.Concat(commands.Select(c => c.GetCommand)),
                commands.Select(c => new GreisReply(c.Comment, c.IsList)).ToArray(),
                commands.Max(c => c.Timeout));
        }

        /// <summary>
        /// Trimmed value of the Ok reply with this comment; null when there is none.
        /// </summary>
        protected static string Value(IGreisReply[] replies, string comment)
        {
            var reply = replies?.FirstOrDefault(r => r.Comment == comment);
            return reply != null && reply.Ok ? reply.Reply?.Trim() : null;
        }
    }
}

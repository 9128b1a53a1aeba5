using System.Collections.Generic;
using System.Threading.Tasks;
using Gnss.Greis;

namespace Gnss
{
    /// <summary>
    /// A batch of commands run by the session manager; on the given session when one is named
    /// (message orders must go where the messages are read), else on the session it picks.
    /// </summary>
    internal class ReplyGnssTask : GnssTask<IGreisReply>
    {
        private readonly IGreisCommand[] _commands;

        public ReplyGnssTask(IGreisCommand[] commands, Pq priority, IGnssSession session = null) : base(priority)
        {
            _commands = commands;
            Session = session;
        }

        /// <summary>
        /// Null until the task has run, and when the session got no reply in time.
        /// </summary>
        public IGreisReply[] Replies { get; private set; }

        public override async Task<IEnumerable<IGreisReply>> ApplyConcreteTask()
        {
            Replies = await Session.GetReplyAsync(_commands);
            return Replies;
        }
    }
}

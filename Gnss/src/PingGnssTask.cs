using System.Collections.Generic;
using System.Threading.Tasks;
using Gnss.Greis;

namespace Gnss
{
    /// <summary>
    /// Keep-alive of an idle session: one short command (its comment "ping" gives it the 500 ms
    /// timeout) sent on the session that queued it.
    /// </summary>
    public class PingGnssTask : GnssTask<IGreisReply>
    {
        private readonly GnssSession _session;

        public PingGnssTask(GnssSession session) : base(Pq.SessTask)
        {
            _session = session;
            Session = session;
        }

        public override async Task<IEnumerable<IGreisReply>> ApplyConcreteTask()
        {
            var command = new GreisCommand(GreisCommandType.print, "ping", "/cur/term");
            return await _session.GetReplyAsync(command.GetCommand, command.Comment, command.Timeout);
        }
    }
}

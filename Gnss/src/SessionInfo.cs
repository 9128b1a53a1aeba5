using Utilities;

namespace Gnss
{
    /// <summary>
    /// What the screens show of one receiver session: its id, the channel it runs on and the
    /// receiver port it talks to (e.g. "/dev/tcp/a").
    /// </summary>
    public class SessionInfo
    {
        public UUID Uuid { get; set; }

        public string Info { get; set; }

        public string CurTerm { get; set; }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using DorvoTor.Interfaces;
using Gnss.Greis;
using Utilities;

namespace Gnss
{
    /// <summary>
    /// A message stream of one session: Em orders the messages, Dm disables them, and LinkBlock
    /// links the streamer's consumer to the session's messages. IsLinked tells whether the
    /// consumer is linked now.
    /// </summary>
    public abstract class MessageStreamerBase : IMessageStreamer, INotifyPropertyChanged
    {
        /// <summary>
        /// "/msg/telneren/{RT,PG,ET}" (group 1) or "/msg/telneren/aV" (group 2) in an em command.
        /// </summary>
        private static readonly Regex _ordered = new Regex(@"/msg/[^/,]+/(?:\{([^}]*)\}|([^:,\s{}]+))");

        private IDisposable _linked;

        public event PropertyChangedEventHandler PropertyChanged;

        public IGreisCommand[] Em { get; set; }

        public IGreisCommand[] Dm { get; set; }

        /// <summary>
        /// The session linked last; kept after Unlink, so Dm can still be sent there.
        /// </summary>
        public IGnssSession Session { get; private set; }

        public IDisposable Linked
        {
            get => _linked;
            protected set
            {
                _linked = value;
                RaisePropertyChanged(nameof(IsLinked));
            }
        }

        public bool IsLinked => Linked != null;

        protected abstract IDisposable LinkBlock(IGnssSession session);

        /// <summary>
        /// Drops a link made before, then links to session.
        /// </summary>
        public virtual Task LinkToSession(IGnssSession session)
        {
            Unlink();
            Session = session;
            Linked = LinkBlock(session);
            return Task.FromResult(0);
        }

        public virtual void Unlink()
        {
            if (!IsLinked) return;
            Session?.UnlinkMessageBlockAsync(Linked);
            Linked.Dispose();
            Linked = null;
        }

        public virtual Task Complete()
        {
            Unlink();
            return Task.FromResult(0);
        }

        /// <summary>
        /// Sends Dm on the session without waiting for the replies.
        /// </summary>
        public void DisableMes()
        {
            if (Session == null || Dm == null) return;
            foreach (var command in Dm)
                Session.Send(command.GetCommand);
        }

        public void Dispose()
        {
            Unlink();
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Lets the messages block has already taken be processed, then ends it; a fault is logged.
        /// </summary>
        private protected static async Task CompleteBlock(ActionBlock<IGnssMessage> block)
        {
            if (block == null) return;
            block.Complete();
            try
            {
                await block.Completion;
            }
            catch (Exception e)
            {
                Logger.TraceError(e);
            }
        }

        /// <summary>
        /// Message ids the em commands order, as the messages carry them: RT and ET come as "~~"
        /// and "::". E.g. "em,/wrap/2,/msg/telneren/{RT,ha,ET}:1" gives "~~", "ha", "::".
        /// </summary>
        protected static string[] OrderedMessages(IEnumerable<IGreisCommand> em)
        {
            return (em ?? Enumerable.Empty<IGreisCommand>())
                .SelectMany(c => _ordered.Matches(c.GetCommand).Cast<Match>())
                .SelectMany(m => (m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).Split(','))
                .Select(n => n.Trim())
                .Select(n => n == "RT" ? "~~" : n == "ET" ? "::" : n)
                .Where(n => n.Length > 0)
                .Distinct()
                .ToArray();
        }
    }
}

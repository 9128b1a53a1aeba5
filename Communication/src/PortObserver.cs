/*
 * Keeps the last reported port state and, on an error or on completion, changes that same object
 * to disconnected instead of storing a new one.
 */
using System;
using NetInterfaces;
using Utilities;

namespace Communication
{
    public class PortObserver : IObserver<PortState>
    {
        public PortState Last { get; set; }

        public void OnNext(PortState state)
        {
            Last = state;
        }

        public void OnError(Exception error)
        {
            // Needs an earlier OnNext: with Last still null, OnError and OnCompleted throw
            // NullReferenceException.
            Last.Error = true;
            Last.Message = error.Message.Trim();
            Last.State = ConnectionState.Disconnected;
            Last.Info = string.Empty;
        }

        public void OnCompleted()
        {
            Last.State = ConnectionState.Disconnected;
            Last.Protocol = ConnectionProtocolType.None;
        }
    }
}

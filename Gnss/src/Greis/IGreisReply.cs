namespace Gnss.Greis
    {
    /// <summary>
    /// Contains to parsed params from GREIS echo's.   
    /// </summary>
    public interface IGreisLineReply
        {
        /// <summary>
        /// Header of receiver echo string e.g dm, uart1, errorn, last_en etc
        /// </summary>
        string Header { get; }

        /// <summary>
        /// Value of receiver echo string e.g for 'set dm dtp' header the value will be 'dtp'
        /// </summary>
        string Value { get; }

        /// <summary>
        /// Comment: command = value Comment
        /// </summary>
        string Comment { get; }

        /// <summary>
        /// The raw line given from receiver
        /// </summary>
        string RawLine { get; }
        }

    /// <summary>
    /// Contains interpteted reply, answer for GREIS command from receiver.
    /// </summary>
    public interface IGreisReply
        {
        /// <summary>
        /// Returns true if nothing to wait  
        /// </summary>
        bool IsReady { get; }

        /// <summary>
        /// True if receiver succesfully recognized command, or no error status in last_en-s.
        /// </summary>
        bool Ok { get; }

        /// <summary>
        ///  Whole answer that receiver gives to some print command
        /// </summary>
        string Reply { get; }

        /// <summary>
        ///  Whole answer that receiver gives to some print command, without commentaries
        /// </summary>
        string Comment { get; }

        /// <summary>
        ///  Gets the raw answer from the receiver
        /// </summary>
        string Raw { get; }



        /// <summary>
        /// Fills the container with the reply.
        /// </summary>
        /// <param name="data">The data</param>
        bool TryAddValue(IGreisLineReply data);

        /// <summary>
        /// Sets the information from the receiver
        /// </summary>
        /// <param name="content">The content.</param>
        void SetContent(string content);

        /// <summary>
        /// Gets a value indicating whether this instance is error.
        /// </summary>
        bool IsError { get; }
        }
    }

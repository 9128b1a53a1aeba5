namespace Gnss
    {
    /// <summary>
    /// Payload queues types for GnssSession
    /// </summary>
    public enum Pq
        {
        /// <summary>
        /// Default value of Pq, because it is the first member, so an unset queue-type field means
        /// SessTask, not None.
        /// </summary>
        SessTask,

        MesStream,

        ParamsSingle,

        ParamsList,

        Exclusively,

        /// <summary>
        /// None is last, so it is never the default value; a field must be set to it explicitly.
        /// </summary>
        None
        }
    }

namespace Gnss.Greis
    {
    /// <summary>
    /// Contains command strings for GREIS language
    /// </summary>
    public enum GreisCommandType
        {
        /// <summary>
        /// print
        /// </summary>
        print,

        /// <summary>
        /// set
        /// </summary>
        set,

        /// <summary>
        /// list
        /// </summary>
        list,

        /// <summary>
        /// em
        /// </summary>
        em,

        /// <summary>
        /// dm
        /// </summary>
        dm,

        /// <summary>
        /// out
        /// </summary>
        out_,

        /// <summary>
        /// on
        /// </summary>
        on,

        /// <summary>
        /// init
        /// </summary>
        init,

        /// <summary>
        /// raw
        /// </summary>
        raw,

        /// <summary>
        /// dm port
        /// </summary>
        dm_port,

        /// <summary>
        /// put
        /// </summary>
        put,

        /// <summary>
        /// get
        /// </summary>
        get,

        /// <summary>
        /// fld
        /// </summary>
        fld,

        /// <summary>
        /// dtp_terminate
        /// </summary>
        dtp_terminate,

        /// <summary>
        /// remove
        /// </summary>
        remove,

        /// <summary>
        /// create
        /// </summary>
        create,

        /// <summary>
        /// dm_concr
        /// </summary>
        dm_concr,

        /// <summary>
        /// create_msg
        /// </summary>
        create_msg,

        /// <summary>
        /// remove_msg
        /// </summary>
        remove_msg,

        /// <summary>
        /// re
        /// </summary>
        re,

        /// <summary>
        /// set of a /par/ parameter named without its "/par/" prefix
        /// </summary>
        Param,

        /// <summary>
        /// Other spellings used by callers.
        /// </summary>
        Em = em,
        Dm = dm_port,
        Set = set,
        SET = set,
        Sso = set,
        List = list,
        LIST = list,
        Empty = print,
        Mode = em,
        PacketCommand = em,
        RemoveCommand = remove_msg
        }

    /// <summary>
    /// Command parameters
    /// </summary>
    public interface IGreisCommand
        {
        /// <summary>
        /// Gets the comment.
        /// </summary>
        /// <value>
        /// The comment.
        /// </value>
        string Comment { get; set; }
        /// <summary>
        /// Gets a value indicating whether this instance is using "=" or "/>"
        /// </summary>
        bool IsList { get; set; }


        /// <summary>
        /// Gets the command.
        /// </summary>
        string GetCommand { get; }

        /// <summary>
        /// Gets the timeout (ms).
        /// </summary>
        int Timeout { get; }
        }

    }

// Stand-in for the Eagle TCL interpreter, written from the project's calls.
using System;

namespace Eagle._Components.Public
{
    /// <summary>
    /// Outcome of a command or a script. Anything but Ok stops the script.
    /// </summary>
    public enum ReturnCode
    {
        Ok,
        Error,
        TimeoutException
    }

    [Flags]
    public enum CommandFlags
    {
        None = 0
    }

    [Flags]
    public enum LookupFlags
    {
        None = 0
    }

    [Flags]
    public enum CancelFlags
    {
        None = 0,

        /// <summary>
        /// The cancelled script ends with an error instead of quietly.
        /// </summary>
        ThrowOnCanceled = 1
    }
}

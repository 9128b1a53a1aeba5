/*
 * Lists operation outcomes with their LocalizedEnum labels, followed by alias names that reuse the
 * values of the first members. The primary members count from 0 in order, so None is 0, Sucsess 1,
 * Error 2, Canceled 3, Started 4, FldError 5 and Break 6.
 */
using LocalResources.Properties;
using Utilities;

namespace NetInterfaces
{
    /// <summary>
    /// Results for QueryMode payload.
    /// </summary>
    public enum OperationResult
    {
        [LocalizedEnum("")] 
        None,
        [LocalizedEnum("", NameResourceType = typeof (Resources))] 
        Sucsess,
        [LocalizedEnum("ErrorString", NameResourceType = typeof (Resources))] 
        Error,
        [LocalizedEnum("CanceledString", NameResourceType = typeof (Resources))] 
        Canceled,
        [LocalizedEnum("Started", NameResourceType = typeof(Resources))]
        Started,
        [LocalizedEnum("Fld command", NameResourceType = typeof (Resources))]
        FldError,
        /// <summary>
        /// Stopped without a result to report.
        /// </summary>
        [LocalizedEnum("")]
        Break,

        // Names callers use for the values above; each carries the same label.
        [LocalizedEnum("", NameResourceType = typeof (Resources))]
        Ok = Sucsess,
        /// <summary>
        /// Ok, Success, Complete and Completed all equal 1, so a stored or parsed value cannot tell
        /// them apart and the runtime may report any of these names for it; repeating the target's
        /// label keeps the text the same whichever name is resolved.
        /// </summary>
        [LocalizedEnum("", NameResourceType = typeof (Resources))]
        Success = Sucsess,
        [LocalizedEnum("", NameResourceType = typeof (Resources))]
        Complete = Sucsess,
        [LocalizedEnum("", NameResourceType = typeof (Resources))]
        Completed = Sucsess,
        /// <summary>
        /// Cancel and Cancelled equal 3, and Fail and Failed equal 2, so a comparison against an
        /// alias matches the original member.
        /// </summary>
        [LocalizedEnum("CanceledString", NameResourceType = typeof (Resources))]
        Cancel = Canceled,
        [LocalizedEnum("CanceledString", NameResourceType = typeof (Resources))]
        Cancelled = Canceled,
        [LocalizedEnum("ErrorString", NameResourceType = typeof (Resources))]
        Fail = Error,
        [LocalizedEnum("ErrorString", NameResourceType = typeof (Resources))]
        Failed = Error
    }
}

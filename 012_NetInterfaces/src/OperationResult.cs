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
        /// <summary>
        /// Sucsess has an empty key, so it shows no text, like None, though it still names the
        /// resource type.
        /// </summary>
        [LocalizedEnum("", NameResourceType = typeof (Resources))] 
        Sucsess,
        [LocalizedEnum("ErrorString", NameResourceType = typeof (Resources))] 
        Error,
        [LocalizedEnum("CanceledString", NameResourceType = typeof (Resources))] 
        Canceled,
        [LocalizedEnum("Started", NameResourceType = typeof(Resources))]
        Started,
        [LocalizedEnum("Fld command", NameResourceType = typeof (Resources))]
        FldError
    }
}

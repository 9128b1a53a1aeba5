// Stand-in for DotNetProjects.Input.Toolkit, written from the project's calls.
namespace System.Windows.Controls
{
    /// <summary>
    /// Which of the AutoCompleteBox's items the drop-down shows for the typed text.
    /// </summary>
    public enum AutoCompleteFilterMode
    {
        /// <summary>
        /// All items, as the Populating handler left them.
        /// </summary>
        None,

        /// <summary>
        /// Items whose text starts with the typed text, ignoring case.
        /// </summary>
        StartsWith
    }
}

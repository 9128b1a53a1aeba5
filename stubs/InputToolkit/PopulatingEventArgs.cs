// Stand-in for DotNetProjects.Input.Toolkit, written from the project's calls.
namespace System.Windows.Controls
{
    /// <summary>
    /// Raised by AutoCompleteBox when its items should be made for the text in Parameter.
    /// </summary>
    public class PopulatingEventArgs : EventArgs
    {
        public PopulatingEventArgs(string parameter)
        {
            Parameter = parameter;
        }

        public string Parameter { get; }
    }
}

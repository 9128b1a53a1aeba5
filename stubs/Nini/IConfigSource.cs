// Stand-in for the Nini library, written from the project's calls.
namespace Nini.Config
{
    /// <summary>
    /// A set of sections read from and written to one file.
    /// </summary>
    public interface IConfigSource
    {
        ConfigCollection Configs { get; }

        /// <summary>
        /// When true, every Set saves the file the source was loaded from.
        /// </summary>
        bool AutoSave { get; set; }
    }
}

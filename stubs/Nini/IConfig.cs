// Stand-in for the Nini library, written from the project's calls.
namespace Nini.Config
{
    /// <summary>
    /// One named section of settings; keys and values are kept as strings.
    /// </summary>
    public interface IConfig
    {
        /// <summary>
        /// The source the section belongs to; its AutoSave decides whether Set writes the file.
        /// </summary>
        IConfigSource ConfigSource { get; }

        /// <summary>
        /// Returns null when the key is missing.
        /// </summary>
        string GetString(string key);

        /// <summary>
        /// Throws ArgumentException when the key is missing.
        /// </summary>
        int GetInt(string key);

        float GetFloat(string key);

        bool GetBoolean(string key);

        string[] GetKeys();

        /// <summary>
        /// Stores the value as invariant text; with AutoSave on, the file is written at once.
        /// </summary>
        void Set(string key, object value);
    }
}

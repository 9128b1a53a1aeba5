// Stand-in for the Eagle TCL interpreter, written from the project's calls.
namespace Eagle._Components.Public
{
    /// <summary>
    /// One word of a command after substitution.
    /// </summary>
    public class Argument
    {
        public Argument(string value)
        {
            String = value ?? string.Empty;
        }

        public string String { get; }

        public override string ToString()
        {
            return String;
        }
    }
}

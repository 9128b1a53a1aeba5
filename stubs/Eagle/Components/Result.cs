// Stand-in for the Eagle TCL interpreter, written from the project's calls.
namespace Eagle._Components.Public
{
    /// <summary>
    /// The text a command or script gives back (its value or its error message).
    /// </summary>
    public class Result
    {
        private readonly string _value;

        private Result(string value)
        {
            _value = value;
        }

        /// <summary>
        /// No result.
        /// </summary>
        public static Result Null
        {
            get { return null; }
        }

        public static implicit operator Result(string value)
        {
            return value == null ? null : new Result(value);
        }

        public override string ToString()
        {
            return _value;
        }
    }
}

// Stand-in for the Eagle TCL interpreter, written from the project's calls.
using System.Linq;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;

namespace Eagle._Components.Public
{
    public static class Utility
    {
        /// <summary>
        /// Flags declared for a command class; the stand-in declares none for any class.
        /// </summary>
        public static CommandFlags GetCommandFlags(System.Type type)
        {
            return CommandFlags.None;
        }

        /// <summary>
        /// The flags a command object carries.
        /// </summary>
        public static CommandFlags GetCommandFlags(object command)
        {
            return command is ICommandData data ? data.Flags : CommandFlags.None;
        }

        /// <summary>
        /// The TCL "wrong # args" message: the first nameWords words of the call (or the
        /// command's name) followed by the expected arguments, e.g.
        /// wrong # args: should be "send command".
        /// </summary>
        public static Result WrongNumberOfArguments(object command, int nameWords, ArgumentList arguments, string usage)
        {
            string name = arguments != null && arguments.Count > 0
                ? string.Join(" ", arguments.Take(nameWords).Select(a => a.String))
                : (command as ICommandData)?.Name;
            string expected = string.IsNullOrEmpty(usage) ? name : name + " " + usage;
            return "wrong # args: should be \"" + expected + "\"";
        }
    }
}

// Stand-in for the Eagle TCL interpreter, written from the project's calls.
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;

namespace Eagle._Components.Public
{
    public static class Delegates
    {
        /// <summary>
        /// Runs a command: arguments[0] is the command name; result takes its value or error.
        /// </summary>
        public delegate ReturnCode ExecuteCallback(Interpreter interpreter, IClientData clientData, ArgumentList arguments, ref Result result);
    }
}

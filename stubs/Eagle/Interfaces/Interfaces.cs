// Stand-in for the Eagle TCL interpreter, written from the project's calls.
using Eagle._Components.Public;
using Eagle._Containers.Public;

namespace Eagle._Interfaces.Public
{
    /// <summary>
    /// Data a caller attaches to a command; the interpreter hands it back untouched.
    /// </summary>
    public interface IClientData
    {
    }

    /// <summary>
    /// A plugin a command comes from; the stand-in loads none.
    /// </summary>
    public interface IPlugin
    {
    }

    public interface ICommandData
    {
        string Name { get; set; }

        IClientData ClientData { get; set; }

        CommandFlags Flags { get; set; }

        long Token { get; set; }
    }

    public interface ICommand : ICommandData
    {
        ReturnCode Execute(Interpreter interpreter, IClientData clientData, ArgumentList arguments, ref Result result);
    }

    /// <summary>
    /// A command whose work can be replaced by a callback.
    /// </summary>
    public interface IDynamicExecute
    {
        Delegates.ExecuteCallback Callback { get; set; }
    }
}

// Stand-in for the Eagle TCL interpreter, written from the project's calls.
using Eagle._Components.Public;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;

namespace Eagle._Commands
{
    /// <summary>
    /// Base of a command class: carries the command's data; subclasses do the work in Execute.
    /// </summary>
    public class Default : ICommand
    {
        public Default(ICommandData commandData)
        {
            if (commandData == null)
                return;
            Name = commandData.Name;
            ClientData = commandData.ClientData;
            Flags = commandData.Flags;
            Token = commandData.Token;
        }

        public string Name { get; set; }

        public IClientData ClientData { get; set; }

        public CommandFlags Flags { get; set; }

        public long Token { get; set; }

        public virtual ReturnCode Execute(Interpreter interpreter, IClientData clientData, ArgumentList arguments, ref Result result)
        {
            result = "command \"" + Name + "\" does nothing";
            return ReturnCode.Error;
        }
    }
}

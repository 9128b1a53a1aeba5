// Stand-in for the Eagle TCL interpreter, written from the project's calls.
using Eagle._Interfaces.Public;

namespace Eagle._Components.Public
{
    /// <summary>
    /// What a command is: the name it is called by and the data given when it is made.
    /// </summary>
    public class CommandData : ICommandData
    {
        public CommandData(string name, string group, string description, IClientData clientData,
            string typeName, CommandFlags flags, IPlugin plugin, long token)
        {
            Name = name;
            ClientData = clientData;
            Flags = flags;
            Token = token;
        }

        public string Name { get; set; }

        public IClientData ClientData { get; set; }

        public CommandFlags Flags { get; set; }

        public long Token { get; set; }
    }
}

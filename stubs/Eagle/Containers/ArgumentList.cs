// Stand-in for the Eagle TCL interpreter, written from the project's calls.
using System.Collections.Generic;
using System.Linq;
using Eagle._Components.Public;

namespace Eagle._Containers.Public
{
    /// <summary>
    /// The words of one command call; the first is the command name.
    /// </summary>
    public class ArgumentList : List<Argument>
    {
        public ArgumentList()
        {
        }

        public ArgumentList(IEnumerable<string> words)
            : base(words.Select(w => new Argument(w)))
        {
        }

        /// <summary>
        /// The texts of the arguments from startIndex on; null when there is no list.
        /// </summary>
        public static string[] GetRangeAsStringList(ArgumentList list, int startIndex)
        {
            if (list == null)
                return null;
            return list.Skip(startIndex).Select(a => a.String).ToArray();
        }
    }
}

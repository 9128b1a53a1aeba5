/*
 * Builds the text of one GREIS command to send to the receiver. Each command is prefixed with its
 * Comment as a %tag% marker, so its reply can be matched back to it. List-style commands add a
 * second line, %tag_end%, which GreisReply uses to tell that the list is over. IsList and Timeout
 * depend on the command type. Reading GetCommand for remove and create sets IsList, so Timeout can
 * differ before and after that read.
 */
using System;

namespace Gnss.Greis
{
    public class GreisCommand : IGreisCommand
    {
        private readonly GreisCommandType _type;
        private readonly string _param;
        private readonly string _arg;
        private readonly string _term;

        public string Comment { get; set; }

        public GreisCommand(GreisCommandType type, string comment, string param = "", string arg = "", string term = "")
        {
            _type = type;
            _param = param;
            _term = term;
            _arg = arg;
            Comment = comment;
            // list, on and raw always produce an end marker, so they start as lists. print becomes
            // one only if a caller sets IsList.
            IsList = (_type == GreisCommandType.list || _type == GreisCommandType.on || _type == GreisCommandType.raw);
        }

        public bool IsList { get; set; }
        /// <summary>
        /// True for those three types even if IsList is later set to false.
        /// </summary>
        public bool ListTimeout => (_type == GreisCommandType.list || _type == GreisCommandType.on || _type == GreisCommandType.raw || IsList);

        public string GetCommand
        {
            get
            {
                switch (_type)
                {
                    case GreisCommandType.print:
                        // Example: comment "c1" and param "/par/x" give "\n%c1%print,/par/x\r\n",
                        // followed by "%c1_end%\r\n" when IsList is true.
                        return IsList
                            ? $"\n%{Comment}%print,{_param}\r\n%{Comment}_end%\r\n"
                            : $"\n%{Comment}%print,{_param}\r\n";
                    case GreisCommandType.on:
                        return $"\n%{Comment}%print,{_param}:on\r\n%{Comment}_end%\r\n";
                    case GreisCommandType.set:
                        return $"\n%{Comment}%set,{_param},{_arg}\r\n";
                    case GreisCommandType.em:
                        return $"\n%{Comment}%em,{_param},{_arg}\r\n";
                    case GreisCommandType.list:
                        return $"\n%{Comment}%list,{_param}\r\n%{Comment}_end%\r\n";
                    case GreisCommandType.raw:
                        return $"\n%{Comment}%{_param}\r\n%{Comment}_end%\r\n";
                    case GreisCommandType.dm:
                        return $"\n%{Comment}%dm\r\n";
                    case GreisCommandType.dm_port:
                        return $"\n%{Comment}%dm,{_arg}\r\n";
                    case GreisCommandType.dm_concr:
                        return $"\n%{Comment}%dm,,{_arg}\r\n";
                    case GreisCommandType.init:
                        return $"\n%{Comment}%init,{_param}\r\n";
                    case GreisCommandType.dtp_terminate:
                        return $"#";
                    case GreisCommandType.remove:
                        // Marks the command as a list at build time, because this form has an end
                        // marker. The path is placed under /log/ and quoted.
                        IsList = true;
                        return $"\n%{Comment}%remove,\"/log/{_param}\"\r\n%{Comment}_end%\r\n";
                    case GreisCommandType.create:
                        IsList = true;
                        return $"\n%{Comment}%create,{_param}\r\n%{Comment}_end%\r\n";
                    case GreisCommandType.create_msg:
                        return $"\n%{Comment}%create,{_param}\r\n";
                    case GreisCommandType.remove_msg:
                        return $"\n%{Comment}%remove,{_param}\r\n";
                    case GreisCommandType.out_:
                        return $"\n%{Comment}%out,{_param},{_arg}\r\n";
                    case GreisCommandType.re:
                        // Sends an empty tag and ignores Comment. GreisReply accepts lines with an
                        // empty comment when it expects the comment "RE".
                        return $"\n%%\r\n";
                    case GreisCommandType.Param:
                        // Shorthand for set, with /par/ prepended to the parameter name.
                        return $"\n%{Comment}%set,/par/{_param},{_arg}\r\n";
                    default:
                        // Any other type sends the parameter text unchanged after the tag.
                        return $"\n%{Comment}%{_param}\r\n";
                }
            }
        }

        public int Timeout
        {
            get
            {
                // Checks Comment substrings in order, case-sensitive: "ping" gives 500, "content"
                // or "fld" gives 2000, a list gives 20000, and everything else 1000. For example,
                // a list command tagged "fld_list" gets 2000.
                return Comment.Contains("ping")
                    ? 500
                    : (Comment.Contains("content") || Comment.Contains("fld")) ? 2000 : ListTimeout ? 20000 : 1000;
            }
        }
    }
}

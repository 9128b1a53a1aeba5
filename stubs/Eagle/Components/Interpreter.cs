// Stand-in for the Eagle TCL interpreter, written from the project's calls. It is not a TCL
// engine: it evaluates only the subset the program's configuration scripts are written in -
// commands split by newlines or ';', '#' comments, "quoted" and {braced} words, $variable and
// [command] substitution, backslash escapes - with the built-in commands puts, set and exit
// plus the commands added with AddCommand. Any other command ends the script with an error.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Eagle._Commands;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;

namespace Eagle._Components.Public
{
    public sealed class Interpreter : IDisposable
    {
        private readonly Dictionary<string, ICommand> _commands = new Dictionary<string, ICommand>(StringComparer.Ordinal);
        private readonly Dictionary<string, string> _variables = new Dictionary<string, string>(StringComparer.Ordinal);
        private long _lastToken;
        private volatile bool _canceled;
        private bool _cancelThrows;
        private bool _exited;

        private Interpreter()
        {
            AddBuiltin("puts", Puts);
            AddBuiltin("set", Set);
            AddBuiltin("exit", Exit);
        }

        /// <summary>
        /// The code given to the script's exit command; 0 when it did not call exit.
        /// </summary>
        public int ExitCode { get; private set; }

        public static Interpreter Create(ref Result result)
        {
            return new Interpreter();
        }

        /// <summary>
        /// Adds a command under its Name; fails when a command of that name exists.
        /// </summary>
        public ReturnCode AddCommand(ICommand command, IClientData clientData, ref long token, ref Result result)
        {
            if (command == null || string.IsNullOrEmpty(command.Name))
            {
                result = "invalid command";
                return ReturnCode.Error;
            }
            if (_commands.ContainsKey(command.Name))
            {
                result = "can't add \"" + command.Name + "\": command already exists";
                return ReturnCode.Error;
            }
            if (clientData != null)
                command.ClientData = clientData;
            token = ++_lastToken;
            command.Token = token;
            _commands.Add(command.Name, command);
            return ReturnCode.Ok;
        }

        public ReturnCode GetCommand(string name, LookupFlags flags, ref long token, ref ICommand command, ref Result result)
        {
            if (name != null && _commands.TryGetValue(name, out ICommand found))
            {
                command = found;
                token = found.Token;
                return ReturnCode.Ok;
            }
            result = "invalid command name \"" + name + "\"";
            return ReturnCode.Error;
        }

        /// <summary>
        /// Evaluates the script in the file. On failure result holds the message and errorLine
        /// the line of the command that failed.
        /// </summary>
        public ReturnCode EvaluateFile(string fileName, ref Result result, ref int errorLine)
        {
            string script;
            try
            {
                script = File.ReadAllText(fileName);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                result = "couldn't read file \"" + fileName + "\": " + ex.Message;
                return ReturnCode.Error;
            }

            _exited = false;
            string value = string.Empty;
            int line = 1;
            ReturnCode code = Evaluate(script, ref line, ref value, ref errorLine);
            _canceled = false;
            result = value;
            return code;
        }

        /// <summary>
        /// Stops the running evaluation before its next command; with ThrowOnCanceled it ends
        /// with an error.
        /// </summary>
        public ReturnCode CancelAnyEvaluate(Result result, CancelFlags flags, ref Result error)
        {
            _cancelThrows = (flags & CancelFlags.ThrowOnCanceled) != 0;
            _canceled = true;
            return ReturnCode.Ok;
        }

        public void Dispose()
        {
            _commands.Clear();
            _variables.Clear();
        }

        private void AddBuiltin(string name, Delegates.ExecuteCallback work)
        {
            var command = new BuiltinCommand(name, work);
            long token = 0;
            Result ignored = null;
            AddCommand(command, null, ref token, ref ignored);
        }

        /// <summary>
        /// Runs the commands of a script one after another; line is kept at the current line.
        /// </summary>
        private ReturnCode Evaluate(string script, ref int line, ref string result, ref int errorLine)
        {
            int pos = 0;
            result = string.Empty;
            while (true)
            {
                SkipSeparators(script, ref pos, ref line);
                if (pos >= script.Length)
                    return ReturnCode.Ok;
                if (script[pos] == '#')
                {
                    SkipComment(script, ref pos, ref line);
                    continue;
                }

                int commandLine = line;
                var words = new List<string>();
                ReturnCode code = ParseCommand(script, ref pos, ref line, words, ref result, ref errorLine);
                if (code == ReturnCode.Ok && words.Count > 0)
                {
                    if (_canceled)
                    {
                        result = "eval canceled";
                        code = _cancelThrows ? ReturnCode.Error : ReturnCode.Ok;
                        if (code == ReturnCode.Ok)
                            return code;
                    }
                    else
                    {
                        code = Invoke(words, ref result);
                    }
                }
                if (code != ReturnCode.Ok)
                {
                    if (errorLine == 0)
                        errorLine = commandLine;
                    return code;
                }
                if (_exited)
                    return ReturnCode.Ok;
            }
        }

        private ReturnCode Invoke(List<string> words, ref string result)
        {
            if (!_commands.TryGetValue(words[0], out ICommand command))
            {
                result = "invalid command name \"" + words[0] + "\"";
                return ReturnCode.Error;
            }
            Result value = null;
            ReturnCode code;
            try
            {
                code = command.Execute(this, command.ClientData, new ArgumentList(words), ref value);
            }
            catch (Exception ex)
            {
                value = ex.Message;
                code = ReturnCode.Error;
            }
            result = value?.ToString() ?? string.Empty;
            return code;
        }

        private static void SkipSeparators(string script, ref int pos, ref int line)
        {
            while (pos < script.Length)
            {
                char c = script[pos];
                if (c == '\n')
                    line++;
                else if (c == '\\' && pos + 1 < script.Length && script[pos + 1] == '\n')
                {
                    line++;
                    pos++;
                }
                else if (!char.IsWhiteSpace(c) && c != ';')
                    return;
                pos++;
            }
        }

        private static void SkipComment(string script, ref int pos, ref int line)
        {
            while (pos < script.Length && script[pos] != '\n')
            {
                if (script[pos] == '\\' && pos + 1 < script.Length)
                {
                    if (script[pos + 1] == '\n')
                        line++;
                    pos++;
                }
                pos++;
            }
        }

        private static bool IsBlank(char c)
        {
            return c == ' ' || c == '\t' || c == '\r' || c == '\f' || c == '\v';
        }

        private static bool EndsWord(string script, int pos)
        {
            return pos >= script.Length || IsBlank(script[pos]) || script[pos] == '\n' || script[pos] == ';';
        }

        /// <summary>
        /// Reads the words of one command, up to an unquoted newline or ';'.
        /// </summary>
        private ReturnCode ParseCommand(string script, ref int pos, ref int line, List<string> words, ref string result, ref int errorLine)
        {
            while (true)
            {
                while (pos < script.Length)
                {
                    if (IsBlank(script[pos]))
                        pos++;
                    else if (script[pos] == '\\' && pos + 1 < script.Length && script[pos + 1] == '\n')
                    {
                        pos += 2;
                        line++;
                    }
                    else
                        break;
                }
                if (pos >= script.Length || script[pos] == '\n' || script[pos] == ';')
                    return ReturnCode.Ok;

                var word = new StringBuilder();
                ReturnCode code;
                char first = script[pos];
                if (first == '{')
                {
                    code = ParseBraced(script, ref pos, ref line, word, ref result);
                    if (code == ReturnCode.Ok && !EndsWord(script, pos))
                    {
                        result = "extra characters after close-brace";
                        code = ReturnCode.Error;
                    }
                }
                else if (first == '"')
                {
                    pos++;
                    code = Substitute(script, ref pos, ref line, word, true, ref result, ref errorLine);
                    if (code == ReturnCode.Ok && !EndsWord(script, pos))
                    {
                        result = "extra characters after close-quote";
                        code = ReturnCode.Error;
                    }
                }
                else
                {
                    code = Substitute(script, ref pos, ref line, word, false, ref result, ref errorLine);
                }
                if (code != ReturnCode.Ok)
                    return code;
                words.Add(word.ToString());
            }
        }

        /// <summary>
        /// A {braced} word: taken as written, except that backslash-newline becomes a space.
        /// </summary>
        private static ReturnCode ParseBraced(string script, ref int pos, ref int line, StringBuilder word, ref string result)
        {
            int depth = 1;
            pos++;
            while (pos < script.Length)
            {
                char c = script[pos];
                if (c == '\\' && pos + 1 < script.Length)
                {
                    if (script[pos + 1] == '\n')
                    {
                        line++;
                        word.Append(' ');
                        pos += 2;
                        while (pos < script.Length && IsBlank(script[pos]))
                            pos++;
                        continue;
                    }
                    word.Append(c).Append(script[pos + 1]);
                    pos += 2;
                    continue;
                }
                if (c == '\n')
                    line++;
                else if (c == '{')
                    depth++;
                else if (c == '}' && --depth == 0)
                {
                    pos++;
                    return ReturnCode.Ok;
                }
                word.Append(c);
                pos++;
            }
            result = "missing close-brace";
            return ReturnCode.Error;
        }

        /// <summary>
        /// A quoted word (up to the closing quote, which is consumed) or a bare word (up to a
        /// blank, newline or ';'), with $, [ ] and backslash substitution.
        /// </summary>
        private ReturnCode Substitute(string script, ref int pos, ref int line, StringBuilder word, bool quoted, ref string result, ref int errorLine)
        {
            while (pos < script.Length)
            {
                char c = script[pos];
                if (quoted && c == '"')
                {
                    pos++;
                    return ReturnCode.Ok;
                }
                if (!quoted && EndsWord(script, pos))
                    return ReturnCode.Ok;

                if (c == '\\')
                {
                    pos++;
                    AppendEscape(script, ref pos, ref line, word);
                }
                else if (c == '$')
                {
                    ReturnCode code = SubstituteVariable(script, ref pos, word, ref result);
                    if (code != ReturnCode.Ok)
                        return code;
                }
                else if (c == '[')
                {
                    int end = FindCloseBracket(script, pos + 1);
                    if (end < 0)
                    {
                        result = "missing close-bracket";
                        return ReturnCode.Error;
                    }
                    string nested = script.Substring(pos + 1, end - pos - 1);
                    string value = string.Empty;
                    int nestedLine = line;
                    ReturnCode code = Evaluate(nested, ref nestedLine, ref value, ref errorLine);
                    if (code != ReturnCode.Ok)
                    {
                        result = value;
                        return code;
                    }
                    line = nestedLine;
                    word.Append(value);
                    pos = end + 1;
                }
                else
                {
                    if (c == '\n')
                        line++;
                    word.Append(c);
                    pos++;
                }
            }
            if (quoted)
            {
                result = "missing \"";
                return ReturnCode.Error;
            }
            return ReturnCode.Ok;
        }

        /// <summary>
        /// pos is just past the backslash.
        /// </summary>
        private static void AppendEscape(string script, ref int pos, ref int line, StringBuilder word)
        {
            if (pos >= script.Length)
            {
                word.Append('\\');
                return;
            }
            char c = script[pos++];
            switch (c)
            {
                case 'n': word.Append('\n'); break;
                case 't': word.Append('\t'); break;
                case 'r': word.Append('\r'); break;
                case 'a': word.Append('\a'); break;
                case 'b': word.Append('\b'); break;
                case 'f': word.Append('\f'); break;
                case 'v': word.Append('\v'); break;
                case '\n':
                    line++;
                    while (pos < script.Length && IsBlank(script[pos]))
                        pos++;
                    word.Append(' ');
                    break;
                default: word.Append(c); break;
            }
        }

        private ReturnCode SubstituteVariable(string script, ref int pos, StringBuilder word, ref string result)
        {
            int start = pos + 1;
            string name;
            if (start < script.Length && script[start] == '{')
            {
                int close = script.IndexOf('}', start + 1);
                if (close < 0)
                {
                    result = "missing close-brace for variable name";
                    return ReturnCode.Error;
                }
                name = script.Substring(start + 1, close - start - 1);
                pos = close + 1;
            }
            else
            {
                int end = start;
                while (end < script.Length && (char.IsLetterOrDigit(script[end]) || script[end] == '_' || script[end] == ':'))
                    end++;
                if (end == start)
                {
                    word.Append('$');
                    pos++;
                    return ReturnCode.Ok;
                }
                name = script.Substring(start, end - start);
                pos = end;
            }
            if (!_variables.TryGetValue(name, out string value))
            {
                result = "can't read \"" + name + "\": no such variable";
                return ReturnCode.Error;
            }
            word.Append(value);
            return ReturnCode.Ok;
        }

        /// <summary>
        /// Index of the ']' closing a command substitution whose text starts at pos, or -1.
        /// </summary>
        private static int FindCloseBracket(string script, int pos)
        {
            int depth = 1;
            int braces = 0;
            for (int i = pos; i < script.Length; i++)
            {
                char c = script[i];
                if (c == '\\')
                    i++;
                else if (c == '{')
                    braces++;
                else if (c == '}' && braces > 0)
                    braces--;
                else if (braces == 0 && c == '[')
                    depth++;
                else if (braces == 0 && c == ']' && --depth == 0)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// puts ?-nonewline? ?channelId? string - writes to stdout or stderr.
        /// </summary>
        private ReturnCode Puts(Interpreter interpreter, IClientData clientData, ArgumentList arguments, ref Result result)
        {
            int i = 1;
            bool newLine = true;
            if (arguments.Count >= 3 && arguments[1].String == "-nonewline")
            {
                newLine = false;
                i++;
            }
            string channel = "stdout";
            if (arguments.Count - i == 2)
                channel = arguments[i++].String;
            if (arguments.Count - i != 1)
            {
                result = Utility.WrongNumberOfArguments(null, 1, arguments, "?-nonewline? ?channelId? string");
                return ReturnCode.Error;
            }
            TextWriter writer = channel == "stdout" ? Console.Out : channel == "stderr" ? Console.Error : null;
            if (writer == null)
            {
                result = "can not find channel named \"" + channel + "\"";
                return ReturnCode.Error;
            }
            if (newLine)
                writer.WriteLine(arguments[i].String);
            else
                writer.Write(arguments[i].String);
            result = string.Empty;
            return ReturnCode.Ok;
        }

        /// <summary>
        /// set varName ?newValue? - gives the (new) value of the variable.
        /// </summary>
        private ReturnCode Set(Interpreter interpreter, IClientData clientData, ArgumentList arguments, ref Result result)
        {
            if (arguments.Count == 3)
            {
                _variables[arguments[1].String] = arguments[2].String;
                result = arguments[2].String;
                return ReturnCode.Ok;
            }
            if (arguments.Count == 2)
            {
                if (_variables.TryGetValue(arguments[1].String, out string value))
                {
                    result = value;
                    return ReturnCode.Ok;
                }
                result = "can't read \"" + arguments[1].String + "\": no such variable";
                return ReturnCode.Error;
            }
            result = Utility.WrongNumberOfArguments(null, 1, arguments, "varName ?newValue?");
            return ReturnCode.Error;
        }

        /// <summary>
        /// exit ?returnCode? - ends the script; the code becomes ExitCode.
        /// </summary>
        private ReturnCode Exit(Interpreter interpreter, IClientData clientData, ArgumentList arguments, ref Result result)
        {
            int code = 0;
            if (arguments.Count > 2)
            {
                result = Utility.WrongNumberOfArguments(null, 1, arguments, "?returnCode?");
                return ReturnCode.Error;
            }
            if (arguments.Count == 2 && !int.TryParse(arguments[1].String, NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
            {
                result = "expected integer but got \"" + arguments[1].String + "\"";
                return ReturnCode.Error;
            }
            ExitCode = code;
            _exited = true;
            result = string.Empty;
            return ReturnCode.Ok;
        }

        /// <summary>
        /// A built-in command; a Callback set on it does its work instead.
        /// </summary>
        private sealed class BuiltinCommand : Default, IDynamicExecute
        {
            private readonly Delegates.ExecuteCallback _work;

            public BuiltinCommand(string name, Delegates.ExecuteCallback work)
                : base(new CommandData(name, null, null, null, typeof(BuiltinCommand).FullName, CommandFlags.None, null, 0))
            {
                _work = work;
            }

            public Delegates.ExecuteCallback Callback { get; set; }

            public override ReturnCode Execute(Interpreter interpreter, IClientData clientData, ArgumentList arguments, ref Result result)
            {
                return (Callback ?? _work)(interpreter, clientData, arguments, ref result);
            }
        }
    }
}

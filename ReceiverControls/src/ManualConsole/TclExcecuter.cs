/*
 * Runs a Tcl script file in an Eagle interpreter extended with send and sendBlock commands, which
 * pass GREIS command text to a receiver and return the replies to the script. ExecuteScript
 * registers both commands, routes puts output to the optional IReplyOutput and evaluates the file,
 * giving 0 or 1 plus an Error text. Each send call parses its lines in GreisCommandSender on a
 * worker task while the interpreter thread waits up to 20 seconds. Running out of time cancels the
 * script and is reported with the timeout text.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Controllers.Receiver;
using Eagle._Components.Public;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;
using Gnss;
using Gnss.Greis;

namespace ReceiverControls.ManualConsole
{
    /// <summary>
    /// содержит реализацию Tcl-команды send, отсылающей greis-сообщения
    /// </summary>
    public class TclExcecuter
    {
        readonly IGreisCommandSender _commandSender;
        readonly System.Threading.ManualResetEvent _resultReady = new System.Threading.ManualResetEvent(false);
        /// <summary>
        /// Optional; when null, puts output is dropped.
        /// </summary>
        readonly IReplyOutput _outputer;

        public string Error { get; set; }
        
        public TclExcecuter(
            IGreisCommander model,
            IReplyOutput output = null
        )
        {
            _commandSender = new GreisCommandSender(model);
            _outputer = output;
        }

        /// <returns>0 - ok, 1 - error</returns>
        public int ExecuteScript(string path)
        {
            Result error = null;
            using (Interpreter interp = Interpreter.Create(ref error))
            {
                // send and sendBlock are the same class under two names, so both behave alike.
                ICommand send = new send(new CommandData("send", null, null, null, typeof(send).FullName, CommandFlags.None, null, 0), _commandSender, _outputer);
                ICommand sendBlock = new send(new CommandData("sendBlock", null, null, null, typeof(send).FullName, CommandFlags.None, null, 0), _commandSender, _outputer);                

                long token = 0;
                ReturnCode sendResult = interp.AddCommand(send, null, ref token, ref error);
                ReturnCode sendBlockResult = interp.AddCommand(sendBlock, null, ref token, ref error);
                
                ICommand commandPuts = null;
                // The built-in puts keeps its name, but its callback becomes ExCalMethod.
                ReturnCode getPutsResult = interp.GetCommand("puts", LookupFlags.None, ref token, ref commandPuts, ref error);
                ((IDynamicExecute)commandPuts).Callback = new Delegates.ExecuteCallback(ExCalMethod);

                // If either command failed to register or puts was not found, the script is not
                // run and 1 is returned with Error unchanged.
                if (sendResult == ReturnCode.Ok && sendBlockResult == ReturnCode.Ok && getPutsResult == ReturnCode.Ok)
                {
                    int nesLevel = 0;
                    Result r = null;
                    // On success the interpreter's ExitCode becomes the return value.
                    var result = interp.EvaluateFile(path, ref r, ref nesLevel);
                    // A send timeout is reported with the timeout text; any other non-Ok code
                    // is reported with the script's error result.
                    if (result != ReturnCode.Ok)
                    {
                        Error = result == ReturnCode.TimeoutException ? LocalResources.Properties.Resources.OperationTimeoutString : (r != null ? r.ToString() : null);
                        return 1;
                    }
                    else
                        return (int)interp.ExitCode;
                }
                return 1;
            }
        }

        delegate ReturnCode ExCal(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
        );

        public ReturnCode ExCalMethod(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
        )
        {
            // Only the first argument after the command name is printed, split at CR and LF with
            // empty pieces dropped, so puts with the text a, CR, LF, b outputs the two lines a and
            // b.
            var putsOutput = ArgumentList.GetRangeAsStringList(arguments, 1);
            if (_outputer != null && putsOutput != null && putsOutput.Length > 0)
                _outputer.Output(putsOutput[0].Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));

            return ReturnCode.Ok;
        }

        /// <summary>
        /// Eagle command that sends its single argument as GREIS commands and returns the formatted
        /// replies as the Tcl result.
        /// </summary>
        internal sealed class send : Eagle._Commands.Default
        {
            readonly IGreisCommandSender _commandSender;
            public send(
                Eagle._Interfaces.Public.ICommandData commandData,
                IGreisCommandSender commandSender,
                IReplyOutput outputer
                )
                : base(commandData)
            {
                                          // Set the required flags for this command.
                Flags |= Utility.GetCommandFlags(GetType().BaseType) |
                         Utility.GetCommandFlags(this);

                _commandSender = commandSender;
            }


            ///////////////////////////////////////////////////////////////////////
            public override ReturnCode Execute(
                Interpreter interpreter, /* in */
                IClientData clientData,  /* in */
                ArgumentList arguments,  /* in */
                ref Result result        /* out */
                )
            {
                // The list includes the command name, so a count of 2 means exactly one argument;
                // any other count yields Eagle's wrong-number message.
                if ((arguments == null) || (arguments.Count != 2))
                {
                    result = Utility.WrongNumberOfArguments(this, 1, arguments, "command");
                    return ReturnCode.Error;
                }

                // Starts empty, so a failed send or a timeout leaves an empty result.
                string[] formatedReplies = new string[0];
                var repliedInTime = true;
                using (var resultReady = new System.Threading.ManualResetEvent(false))
                {
                    resultReady.Reset();
                    // The worker blocks on .Result and sets the event after both success and a
                    // logged failure, so the wait below ends early in either case.
                    Task.Run(() => {
                        IGreisReply[] greisReplies = null;
                        try
                        {
                            // The argument is trimmed and split at line breaks with empty lines
                            // removed, and each remaining line is one command.
                            greisReplies = _commandSender
                                .SendCommands(arguments[1].String.Trim().Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
                                .Result;
                            // Each reply becomes a three-element Tcl list: Ok true, text " abc "
                            // and comment c give {none} {abc} {c}, and Ok false puts error first.
                            formatedReplies = greisReplies
                                .Select(r => string.Format("{{{0}}} {{{1}}} {{{2}}}", r.Ok ? "none" : "error", r.Reply.Trim(), r.Comment))
                                .ToArray();
                        }
                        catch (Exception ex)
                        {
                            Utilities.Logger.TraceError(ex);
                        }

                        resultReady.Set();
                    }).ConfigureAwait(false);
                    // False after 20000 ms, that is 20 seconds, without the event being set.
                    repliedInTime = resultReady.WaitOne(20000);
                }

                // Set before the timeout check, with one reply per line.
                result = string.Join(Environment.NewLine, formatedReplies);
                if (repliedInTime)
                    return ReturnCode.Ok;

                // Hit maximum TIP #431 command execution time, ReturnCode.TimeoutException
                interpreter.CancelAnyEvaluate(Result.Null, CancelFlags.ThrowOnCanceled, ref result);
                // ExecuteScript maps this code to the timeout message.
                return ReturnCode.TimeoutException; 
            }
        }

        /// <summary>
        /// Only through this interface does send reach the receiver side.
        /// </summary>
        public interface IGreisCommandSender
        {
            Task<IGreisReply[]> SendCommands(string[] commands);
        }

        class GreisCommandSender : IGreisCommandSender
        {
            readonly IGreisCommander _model;
            public GreisCommandSender(IGreisCommander model)
            {
                _model = model;
            }

            /// <summary>
            /// Lines are parsed first and sent in one GetParams call, so a line that makes Parse
            /// throw stops the batch before anything is sent.
            /// </summary>
            public async Task<IGreisReply[]> SendCommands(string[] commands)
            {
                var parsed = new System.Collections.Generic.List<IGreisCommand>();
                // Empty strings are skipped; every other line is parsed into a command.
                foreach (var commandStr in commands.Where(c => !string.IsNullOrEmpty(c)))
                {
                    parsed.Add(GreisParamUtilities.Parse(commandStr));
                }
                return await _model.GetParams(parsed.ToArray()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Holds the values given to its constructor; TryAddValue and SetContent throw
        /// NotSupportedException.
        /// </summary>
        public class GreisTclReply : IGreisReply
        {
            public string Comment { get; set; }
            public string Raw { get; set; }
            public virtual bool IsList { get; set; }
            public GreisTclReply(string comment, bool ok, string reply, bool isList = false)
            {
                Comment = comment;
                IsList = isList;
                Reply = reply;
                Comment = comment;
                Ok = ok;
            }

            public string Reply
            {
                get;private set;
            }
            public bool IsError
            {
                get; private set;
            }

            public bool Ok
            {
                get;set;
            }
            public bool IsReady
            {
                get;private set;
            }

            public bool Timeout
            {
                get; set;
            }

            public bool TryAddValue(IGreisLineReply data)
            {
                throw new NotSupportedException();
            }

            public void SetContent(string content)
            {
                throw new NotSupportedException();
            }
        }
    }
}

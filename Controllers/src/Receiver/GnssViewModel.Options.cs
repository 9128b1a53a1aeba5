using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Gnss;
using static Gnss.GreisParamUtilities;
using Gnss.Greis;

namespace Controllers.Receiver
{
    /// <summary>
    /// Receiver options: the list the receiver reports, and option lines loaded from a file or
    /// from the OAF service. The receiver checks every line it is given; nothing here makes or
    /// changes an option.
    /// </summary>
    public partial class GnssViewModel
    {
        private List<OptInfo> _options;

        #region receiver options

        public List<OptInfo> Options
        {
            get { return _options; }
            set
            {
                _options = value;
                RaisePropertyChanged(nameof(Options));
            }
        }

        /// <summary>
        /// Reads the options ("list,/par/opt", then each "/par/opt/NAME" as
        /// {current,purchased,leased,date}).
        /// </summary>
        public async Task LoadOptions()
        {
            var listReply = await GetSingleReply(new GreisCommand(GreisCommandType.list, "opt_list", "/par/opt"));
            if (listReply == null || !listReply.Ok)
            {
                Options = new List<OptInfo>();
                return;
            }
            var names = (listReply.Reply ?? string.Empty)
                .Split(new[] { '{', '}', ',', '"', ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            var replies = await _receiver.SendParamPackAsync(names.Select(n => (IGreisCommand)Print("opt_" + n, "/par/opt/" + n)).ToArray());
            Options = names.Select(n =>
            {
                var values = RcUtils.ListParse(Value(replies, "opt_" + n));
                return new OptInfo
                {
                    Option = n,
                    CurrentRaw = values.ElementAtOrDefault(0) ?? string.Empty,
                    PurchasedRaw = values.ElementAtOrDefault(1) ?? string.Empty,
                    LeasedRaw = values.ElementAtOrDefault(2) ?? string.Empty,
                    Date = values.ElementAtOrDefault(3) ?? string.Empty
                };
            }).ToList();
        }

        /// <summary>
        /// The options are read again the next time they are needed.
        /// </summary>
        public void InvalidateOptions()
        {
            Options = null;
        }

        /// <summary>
        /// The option lines of an option file: every line that is not blank or a comment ('#').
        /// </summary>
        public string[] GetOptionsFromFile(string optFile)
        {
            return File.ReadAllLines(optFile)
                .Select(l => l.Trim())
                .Where(l => l.Length > 0 && !l.StartsWith("#", StringComparison.Ordinal))
                .ToArray();
        }

        /// <summary>
        /// Sends every option line to the receiver as a command. Loaded counts the lines it
        /// accepted; Errors names those it refused (the option named by the line).
        /// </summary>
        public async Task<OptionLoadingResult> UploadOptions(string[] options)
        {
            var commands = options.Select((o, i) => (IGreisCommand)OptionCommand(o, i)).ToArray();
            var replies = await _receiver.SendParamPackAsync(commands) ?? new IGreisReply[0];
            var errors = commands.Select((c, i) => new { c, i })
                .Where(x => !(replies.FirstOrDefault(r => r != null && r.Comment == x.c.Comment)?.Ok ?? false))
                .Select(x => OptionName(options[x.i]))
                .ToArray();
            return new OptionLoadingResult { Count = options.Length, Loaded = options.Length - errors.Length, Errors = errors };
        }

        /// <summary>
        /// The line as a GREIS command with its own comment ("opt_load_N").
        /// </summary>
        private static GreisCommand OptionCommand(string line, int index)
        {
            var text = line.StartsWith("%", StringComparison.Ordinal) && line.IndexOf('%', 1) > 0
                ? line.Substring(line.IndexOf('%', 1) + 1)
                : line;
            return GreisParamUtilities.Parse("%opt_load_" + index + "%" + text);
        }

        /// <summary>
        /// "set,/par/opt/NAME,..." gives NAME; a line without a path is named by itself.
        /// </summary>
        private static string OptionName(string line)
        {
            var parts = line.Split(',');
            var path = parts.FirstOrDefault(p => p.Trim().StartsWith("/", StringComparison.Ordinal));
            return path == null ? line : path.Trim().TrimEnd('/').Split('/').Last();
        }

        #endregion

        #region OAF service

        /// <summary>
        /// A new client of the OAF service (SOAP over HTTP) at Config.OafUri.
        /// </summary>
        public OAFServiceInterfaceClient OafServiceClient =>
            new OAFServiceInterfaceClient(new BasicHttpBinding(), new EndpointAddress(Config.Instance.OafUri));

        /// <summary>
        /// True when the service has an option file ready for this receiver and this computer.
        /// </summary>
        public async Task<bool> CheckOptions(OAFServiceInterfaceClient oafServiceClient)
        {
            var request = new LatestOAF1(Id, Environment.MachineName);
            var response = await Task.Run(() => oafServiceClient.LatestOAF(request));
            return response.status == AuthStatus.successful && response.ready == OAFReady.yes;
        }

        /// <summary>
        /// The option lines the service gives this receiver; the call may take timeSpan. The
        /// client is closed afterwards.
        /// </summary>
        public async Task<option[]> DownloadOptions(OAFServiceInterfaceClient oafServiceClient, TimeSpan timeSpan)
        {
            oafServiceClient.InnerChannel.OperationTimeout = timeSpan;
            try
            {
                var response = await Task.Run(() => oafServiceClient.DownloadLatestOAF(new DownloadLatestOAF1(Id, Environment.MachineName)));
                if (response.status != AuthStatus.successful)
                    throw new InvalidOperationException(response.status.ToString());
                oafServiceClient.Close();
                return response.options ?? new option[0];
            }
            catch
            {
                oafServiceClient.Abort();
                throw;
            }
        }

        #endregion
    }
}

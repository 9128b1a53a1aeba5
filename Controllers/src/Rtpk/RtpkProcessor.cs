using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using Controllers.Receiver;
using Gnss;
using NetInterfaces;
using Newtonsoft.Json.Linq;
using Utilities;

namespace Controllers.Rtpk
{
    /// <summary>
    /// RTPK processing on the receiver: RtpkStatus names the file it processes; each start is a
    /// new job n, whose report is the file "rtpk_n.json" (CurReport). Processing runs until that
    /// report exists. UpdateReportAsync reads a report into Report.
    /// </summary>
    public class RtpkProcessor : INotifyPropertyChanged
    {
        /// <summary>
        /// How long reading a report may take.
        /// </summary>
        private static readonly TimeSpan ReportTimeout = TimeSpan.FromSeconds(30);

        private string _curReport = string.Empty;
        private JObject _report;

        public event PropertyChangedEventHandler PropertyChanged;

        public RtpkStatus RtpkStatus { get; private set; } = new RtpkStatus { FileName = string.Empty };

        public string CurReport
        {
            get { return _curReport; }
            private set
            {
                _curReport = value;
                RaisePropertyChanged(nameof(CurReport));
            }
        }

        /// <summary>
        /// The report read last, for display.
        /// </summary>
        public JObject Report
        {
            get { return _report; }
            private set
            {
                _report = value;
                RaisePropertyChanged(nameof(Report));
            }
        }

        public async Task InitAsync(IGnssViewModel model)
        {
            RtpkStatus = await model.GetRtpkStatusAsync() ?? RtpkStatus;
            CurReport = ReportName(await model.GetRtpkJobAsync());
        }

        public async Task<OperationResult> SetRtpkFileAsync(IGnssViewModel model, string file)
        {
            var result = model.GetActionResult(await model.SetRtpkFile(file));
            if (result == OperationResult.Completed)
            {
                RtpkStatus.FileName = file;
            }
            return result;
        }

        /// <summary>
        /// Starts the next job on the RTPK file.
        /// </summary>
        public async Task<OperationResult> StartProcessingAsync(IGnssViewModel model)
        {
            var job = await model.GetRtpkJobAsync() + 1;
            var result = model.GetActionResult(await model.SetRtpkJobAsync(job));
            if (result == OperationResult.Completed)
            {
                CurReport = ReportName(job);
            }
            return result;
        }

        /// <summary>
        /// Reads the status and job again; true while the current job has no report yet.
        /// </summary>
        public async Task<bool> UpdateAsync(IGnssViewModel model)
        {
            var status = await model.GetRtpkStatusAsync();
            if (status == null)
            {
                return false;
            }
            RtpkStatus = status;
            CurReport = ReportName(await model.GetRtpkJobAsync());
            return !string.IsNullOrEmpty(CurReport) && !await model.CheckFileExists(CurReport);
        }

        /// <summary>
        /// Content of the report file; empty when it cannot be read.
        /// </summary>
        public async Task<string> GetReportFileAsync(IGnssViewModel model, string name)
        {
            return await model.GetFileContentAsync(name, ReportTimeout) ?? string.Empty;
        }

        public async Task UpdateReportAsync(IGnssViewModel model, string name)
        {
            var content = await GetReportFileAsync(model, name);
            try
            {
                Report = string.IsNullOrEmpty(content) ? null : JObject.Parse(content);
            }
            catch (Exception e)
            {
                Logger.TraceError(e);
                Report = null;
            }
        }

        /// <summary>
        /// "rtpk_n.json"; empty for no job (n below 1).
        /// </summary>
        private static string ReportName(int job)
        {
            return job > 0 ? string.Format(CultureInfo.InvariantCulture, "rtpk_{0}.json", job) : string.Empty;
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * Combines an EpochCollector, which collects epochs into a file, with an RtpkProcessor that
 * processes that file and serves its reports. Each async method passes the view model to one or
 * both parts. A non-Completed OperationResult from any step is returned at once, and later steps
 * are skipped. Processing works on EpochCollector.CurrentName, so collecting must have named a
 * file first.
 */
using System.Threading.Tasks;
using Controllers.Rtpk;
using NetInterfaces;
using LocalResources.Properties;

namespace Controllers.Receiver
{
	public class RtpkViewModel : IRtpkViewModel
	{
		public bool IsRecording
		{
            get { return EpochCollector.IsRecording; }
		}

		public string CurReport
		{
			get { return RtpkProcessor.CurReport;  }
		}
		/// <summary>
		/// The processor initialises before the collector updates. If the processor status names a
		/// file, the collector is pointed at that file so both work on the same one.
		/// </summary>
		public async Task InitAsync(IGnssViewModel model)
		{
			await RtpkProcessor.InitAsync(model);
			await EpochCollector.UpdateAsync(model);
            if (!string.IsNullOrEmpty(RtpkProcessor.RtpkStatus.FileName))
            {
                await EpochCollector.InitCurFileAsync(model, RtpkProcessor.RtpkStatus.FileName);
            }
		}

		private async Task<OperationResult> StartFileAsync(IGnssViewModel model, char port)
		{
            return await EpochCollector.StartFileAsync(model, port, 1d);
		}
        /// <summary>
        /// Collection resumes instead of creating a new file when the collector reports IsContinue;
        /// otherwise a file named NewName is created and then started.
        /// </summary>
        public async Task<OperationResult> StartCollectingAsync(IGnssViewModel model, char port)
        {
            model.StartAction(ReceiverAction.RtpkStart);
			if (EpochCollector.IsContinue)
			{
				return await ContinueCollectingAsync(model, port);
			}

            var result = await EpochCollector.CreateFileAsync(model, EpochCollector.NewName, port);
            if (result != OperationResult.Completed)
            {
                return result;
            }
            return await StartFileAsync(model, port);
        }

        public async Task<OperationResult> ContinueCollectingAsync(IGnssViewModel model, char port)
        {
            var result = await EpochCollector.ContinueCollectingAsync(model, port);
            if (result != OperationResult.Completed)
            {
                return result;
            }
            return await StartFileAsync(model, port);
        }

		public async Task<OperationResult> StopCollectingAsync(IGnssViewModel model, char port)
        {
            model.StartAction(ReceiverAction.RtpkStop);
            return await EpochCollector.StopFileAsync(model);
        }

	    public async Task<OperationResult> StartProcessingAsync(IGnssViewModel model)
	    {
			// Without a current file name this fails without setting an error text; a missing file
			// sets FileNotExists with the name before failing.
			if (string.IsNullOrEmpty(EpochCollector.CurrentName))
			{
				return OperationResult.Error;
			}

			if (!await model.CheckFileExists(EpochCollector.CurrentName))
			{
				EpochCollector.Error = string.Format(Resources.FileNotExists, EpochCollector.CurrentName);
				return OperationResult.Error;
			}

			var result = await RtpkProcessor.SetRtpkFileAsync(model, EpochCollector.CurrentName);
			if (result != OperationResult.Completed)
			{
				return result;
			}

			return await RtpkProcessor.StartProcessingAsync(model);	    
	    }

		/// <summary>
		/// The processor updates first, then the epochs; only the processor's flag is returned.
		/// </summary>
		public async Task<bool> UpdateAsync(IGnssViewModel model)
		{
			var processing = await RtpkProcessor.UpdateAsync(model);
			await EpochCollector.UpdateEpochsAsync(model);
		    return processing;
		}

		/// <summary>
		/// An empty name returns an empty string without asking the processor.
		/// </summary>
		public async Task<string> GetReportAsync(IGnssViewModel model, string reportName)
		{
			if (string.IsNullOrEmpty(reportName))
			{
				return string.Empty;
			}
			return await RtpkProcessor.GetReportFileAsync(model, reportName);
		}

		public async Task UpdateReportAsync(IGnssViewModel model, string reportName)
		{
			if (string.IsNullOrEmpty(reportName))
			{
				return;
			}
			await RtpkProcessor.UpdateReportAsync(model, reportName);
		}

		/// <summary>
		/// Does nothing until the processor has a current report name.
		/// </summary>
		public async Task UpdateCurReportAsync(IGnssViewModel model)
		{
			if (string.IsNullOrEmpty(CurReport))
			{
				return;
			}
			await RtpkProcessor.UpdateReportAsync(model, CurReport);
		}

		public async Task UpdateCollectorAsync(IGnssViewModel model)
		{
			await EpochCollector.UpdateAsync(model);
		}

	    /// <summary>
	    /// Both parts are created once with the view model and are never replaced.
	    /// </summary>
	    public EpochCollector EpochCollector { get; } = new EpochCollector();
        public RtpkProcessor RtpkProcessor { get; } = new RtpkProcessor();
    }
}

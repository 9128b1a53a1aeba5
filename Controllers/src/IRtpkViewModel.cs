/*
 * Declares async operations on a GNSS view model: initialize, start, stop and continue collecting
 * on a port character, start processing, and update the model, reports and collector. It also
 * exposes the recording state and the current report.
 */
using System.Threading.Tasks;
using Controllers.Receiver;
using NetInterfaces;

namespace Controllers
{
	public interface IRtpkViewModel
	{
		Task InitAsync(IGnssViewModel model);

		Task<OperationResult> StartCollectingAsync(IGnssViewModel model, char port);

		Task<OperationResult> StopCollectingAsync(IGnssViewModel model, char port);

		Task<OperationResult> ContinueCollectingAsync(IGnssViewModel model, char port);

		Task<OperationResult> StartProcessingAsync(IGnssViewModel model);

		Task<bool> UpdateAsync(IGnssViewModel model);

		Task<string> GetReportAsync(IGnssViewModel model, string reportName);

		Task UpdateReportAsync(IGnssViewModel model, string lastReportFile);

		Task UpdateCollectorAsync(IGnssViewModel model);

		bool IsRecording { get; }

		Task UpdateCurReportAsync(IGnssViewModel model);

		string CurReport { get; }
	}
}

using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using FwService;
using NetInterfaces;
using Utilities;

namespace Controllers
{
    /// <summary>
    /// Firmware from the update service: which release a firmware UUID has, and its download.
    /// </summary>
    public static class WebFwUpdater
    {
        /// <summary>
        /// Asks the update service (Config.FwUri) for the release of uuid in fwMode. Throws when
        /// the service has none (unknown application or no update), so callers always get a
        /// release to download.
        /// </summary>
        public static FwUpdateInfo CheckFwFromInternet(string uuid, mode fwMode)
        {
            UpdateInfo info;
            using (var service = new UpdateService())
            {
                info = service.GetUpdateInfo(uuid, fwMode);
            }

            if (info == null || info.Status != ApplicationStatus.newversion)
            {
                Logger.TraceInfo(string.Format("Update service: {0} {1} -> {2}", uuid, fwMode,
                    info == null ? "no reply" : info.Status.ToString()));
                throw new InvalidOperationException(LocalResources.Properties.Resources.FwVersionUnavailable);
            }

            return new FwUpdateInfo
            {
                DownloadUri = info.DownloadUri,
                Version = new Version(info.Version),
                ShortComment = info.ShortComment
            };
        }

        /// <summary>
        /// Downloads uri to path with its percentage in state.Progress; ProgressInfo keeps the
        /// caller's text. Setting state.IsDownloadingCanceled cancels (Cancel); a failure is
        /// logged and put in state.ActionError (Error).
        /// </summary>
        public static Task<OperationResult> DownloadFirmware(string uri, string path, IActivityState state)
        {
            return DownloadFirmware(uri, path, state, (s, e) => state.Progress = e.ProgressPercentage);
        }

        /// <summary>
        /// As DownloadFirmware(uri, path, state), with the progress given to progress.
        /// </summary>
        internal static async Task<OperationResult> DownloadFirmware(string uri, string path, IActivityState state,
            DownloadProgressChangedEventHandler progress)
        {
            using (var client = new WebClient())
            using (new Timer(_ => { if (state.IsDownloadingCanceled) client.CancelAsync(); }, null, 200, 200))
            {
                client.DownloadProgressChanged += progress;
                try
                {
                    await client.DownloadFileTaskAsync(new Uri(uri), path);
                    return OperationResult.Success;
                }
                catch (WebException e) when (e.Status == WebExceptionStatus.RequestCanceled)
                {
                    return OperationResult.Cancel;
                }
                catch (Exception e)
                {
                    Logger.TraceError(e);
                    state.ActionError = e.Message;
                    return OperationResult.Error;
                }
            }
        }
    }
}

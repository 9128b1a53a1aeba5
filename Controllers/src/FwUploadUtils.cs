/*
 * Asks a firmware web service proxy for the download URL that matches a device's product, serial,
 * hardware ID, board and revision, and downloads a firmware file over HTTP to a local path. Each
 * query method builds a new FirmwareService and a URLRequest whose body holds fixed credentials
 * plus a device payload, calls URL, and reads URLResponseBODY.URL. GetFirmwareUrl maps two flags
 * onto the service's branch and version type, and turns any failure into an empty string after
 * logging and showing it. GetFirmwareDevelopUrl lets failures reach the caller. DownloadFw wraps
 * WebClient's task download in a timeout that cancels the transfer.
 */
namespace Controllers
{
    using System;
    using System.ComponentModel;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;


    using AuxControls;

    using GnssFwUpload.WebReference;

    using Utilities;

    public static class FwUploadUtils
    {
        /// <summary>
        /// Shows in a message box the URL the service returns for a fixed sample device on the Beta
        /// branch; nothing here catches, so a service error reaches the caller as an exception.
        /// </summary>
        public static void TestBeta()
        {
            var service1 = new FirmwareService();
            URLRequest urlRequest = new URLRequest()
            {
                URLRequestBODY = new URLRequestBODY()
                {
                    Credentials = new credentials()
                    {
                        login = "<firmware-service-login>",
                        password = "<firmware-service-password>"
                    },
                    Payload = new payload()
                    {
                        ProductName = "TRIUMPH1",
                        Serial = "3W101QKZ0I0I03VZB2PQNQ2V1Z",
                        HardwareID = "121",
                        BoardName = "TRIUMPH",
                        Revision = "3",
                        Branch = branch.Beta,
                        Version = ""
                    }
                }
            };

            System.Windows.MessageBox.Show(service1.URL(urlRequest).URLResponseBODY.URL);

        }

        /// <summary>
        /// Sends the same fixed sample request as TestBeta and shows the result the same way.
        /// </summary>
        public static void TestStable()
        {
            var service1 = new FirmwareService();
            URLRequest urlRequest = new URLRequest()
            {
                URLRequestBODY = new URLRequestBODY()
                {
                    Credentials = new credentials()
                    {
                        login = "<firmware-service-login>",
                        password = "<firmware-service-password>"
                    },
                    Payload = new payload()
                    {
                        ProductName = "TRIUMPH1",
                        Serial = "3W101QKZ0I0I03VZB2PQNQ2V1Z",
                        HardwareID = "121",
                        BoardName = "TRIUMPH",
                        Revision = "3",
                        Branch = branch.Beta,
                        Version = ""
                    }
                }
            };

            System.Windows.MessageBox.Show(service1.URL(urlRequest).URLResponseBODY.URL);

        }

        /// <summary>
        /// Returns the download URL for one device, or an empty string when the call or reading its
        /// response throws. release selects the Release branch instead of Beta, and stable selects
        /// the Stable version type instead of Latest; for example, release = true and stable =
        /// false sends Branch = Release with VersionType = Latest.
        /// </summary>
        public static string GetFirmwareUrl(string productName, string serial, string hardwareId, string boardName, string revision, bool release, bool stable)
        {
            var service1 = new FirmwareService();
            // Version is sent empty, as in every request built in this class.
            URLRequest urlRequest = new URLRequest()
            {
                URLRequestBODY = new URLRequestBODY()
                {
                    Credentials = new credentials()
                    {

                        login = "<firmware-service-login>",
                        password = "<firmware-service-password>"
                    },
                    Payload = new payload()
                    {                        
                        ProductName = productName,
                        Serial = serial,
                        HardwareID = hardwareId,
                        BoardName = boardName,
                        Revision = revision,
                        Branch = release ? branch.Release : branch.Beta,
                        Version = "",
                        VersionType = stable ? versiontype.Stable : versiontype.Latest
                    }
                }
            };
            try
            {
                URLResponse response = service1.URL(urlRequest);
                // If the response body or its URL is null, these calls throw and control moves to
                // the catch, so the method returns an empty string instead of a null URL.
                Logger.TraceInfo(response.URLResponseBODY.CredentialsStatus.ToString() + " " + response.URLResponseBODY.RequestStatus.ToString() + " " + response.URLResponseBODY.URL.ToString());

                // Logs the login and each payload field; the password is not written to the log.
                Logger.TraceInfo("URLRequestBODY.Credentials.login -> " + urlRequest.URLRequestBODY.Credentials.login);

                Logger.TraceInfo("urlRequest.URLRequestBODY.Payload.BoardName -> " + urlRequest.URLRequestBODY.Payload.BoardName);
                Logger.TraceInfo("urlRequest.URLRequestBODY.Payload.Branch -> " + urlRequest.URLRequestBODY.Payload.Branch.ToString());
                Logger.TraceInfo("urlRequest.URLRequestBODY.Payload.HardwareID -> " + urlRequest.URLRequestBODY.Payload.HardwareID);
                Logger.TraceInfo("urlRequest.URLRequestBODY.Payload.ProductName -> " + urlRequest.URLRequestBODY.Payload.ProductName);
                Logger.TraceInfo("urlRequest.URLRequestBODY.Payload.Revision -> " + urlRequest.URLRequestBODY.Payload.Revision);
                Logger.TraceInfo("urlRequest.URLRequestBODY.Payload.Serial -> " + urlRequest.URLRequestBODY.Payload.Serial);
                Logger.TraceInfo("urlRequest.URLRequestBODY.Payload.Version -> " + urlRequest.URLRequestBODY.Payload.Version);
                Logger.TraceInfo("urlRequest.URLRequestBODY.Payload.VersionType -> " + urlRequest.URLRequestBODY.Payload.VersionType.ToString());
                return response.URLResponseBODY.URL;
            }
            catch (Exception exc)
            {
                // The error is logged and also shown to the user before falling through to the
                // empty-string return, so callers must treat an empty result as failure.
                Logger.TraceInfo(exc.Message);
                UIUtilities.ShowInfoMessageBox(exc.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds the same request as GetFirmwareUrl but fixed to the Development branch and the
        /// Latest version type. It has no try/catch, so any service or response error reaches the
        /// caller as an exception instead of an empty string.
        /// </summary>
        public static string GetFirmwareDevelopUrl(string productName, string serial, string hardwareId, string boardName, string revision)
        {
            var service1 = new FirmwareService();
            URLRequest urlRequest = new URLRequest()
            {
                URLRequestBODY = new URLRequestBODY()
                {
                    Credentials = new credentials()
                    {

                        login = "<firmware-service-login>",
                        password = "<firmware-service-password>"
                    },
                    Payload = new payload()
                    {
                        ProductName = productName,
                        Serial = serial,
                        HardwareID = hardwareId,
                        BoardName = boardName,
                        Revision = revision,
                        Branch = branch.Development,
                        Version = "",
                        VersionType = versiontype.Latest
                    }
                }
            };
            URLResponse response = service1.URL(urlRequest);
            return response.URLResponseBODY.URL;

        }

        /// <summary>
        /// Starts a background download of a fixed file to a fixed local path and returns at once;
        /// FwFileDownloaded reports the end of the transfer.
        /// </summary>
        public static void TestDownload()
        {
            using (var client = new WebClient())
            {
                client.DownloadFileCompleted +=
                    new AsyncCompletedEventHandler(FwFileDownloaded);

                client.DownloadFileAsync(
                    new Uri("http://downloads.example/firmware/release/GNSS/3_0_0/duo_g2_3_0_0.map.gz"),
                    @"C:\Temp\duo_g2_3_0_0.map.gz_A");
            }  
        }

        /// <summary>
        /// Raised when TestDownload's transfer ends, whether it succeeded, failed or was cancelled,
        /// because e.Error and e.Cancelled are not checked.
        /// </summary>
        private static void FwFileDownloaded(object sender, AsyncCompletedEventArgs e)
        {
            System.Windows.MessageBox.Show("FwLoaded");
        }

        /// <summary>
        /// Downloads uri to tempPath and returns true when the transfer finished, or false when it
        /// failed or the timeout elapsed. The token source fires after the timeout, and its
        /// registered callback calls CancelAsync, which makes the await throw into the catch. For
        /// example, a 30-second timeout on a 40-second download returns false.
        /// </summary>
        public static async Task<bool> DownloadFw(string uri, string tempPath, TimeSpan timeout)
        {
            using (var client = new WebClient())
            {
                var cts = new CancellationTokenSource(timeout);
                // The registration is disposed before the client at the end of these blocks, so
                // the timeout callback cannot run against a disposed client.
                using (cts.Token.Register(() => client.CancelAsync()))
                {
                    try
                    {
                        Task task = client.DownloadFileTaskAsync(new Uri(uri), tempPath);
                        await task;
                        // This line is reached only after a successful await, so it yields true;
                        // every failure returns through the catch.
                        return task.IsCompleted;
                    }
                    catch (Exception excpt)
                    {
                        cts.Dispose();
                        cts = null;
                        Logger.TraceError(excpt);
                        return false;
                    }
                }
            }
        }
    }
}

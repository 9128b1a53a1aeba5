namespace FwService
{
    /// <summary>
    /// Reply of UpdateService.GetUpdateInfo: whether the service knows the application and has a
    /// release of it for the asked mode, and where to download that release.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.dravirix.com/schemas/soap/UpdateService")]
    public class UpdateInfo
    {
        /// <remarks/>
        public ApplicationStatus Status { get; set; }

        /// <summary>
        /// Dotted version text, e.g. "1.2.3.4".
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// File name of the release, e.g. "name.zip".
        /// </summary>
        public string ShortComment { get; set; }

        /// <remarks/>
        public string DownloadUri { get; set; }
    }
}

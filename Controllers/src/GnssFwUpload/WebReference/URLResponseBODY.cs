namespace GnssFwUpload.WebReference
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://xml.dravirix.com/schemas/soap/FirmwareService")]
    public class URLResponseBODY {

        private string uRLField;

        private CredentialsStatus credentialsStatusField;

        private RequestStatus requestStatusField;

        /// <remarks/>
        public string URL {
            get {
                return this.uRLField;
            }
            set {
                this.uRLField = value;
            }
        }

        /// <remarks/>
        public CredentialsStatus CredentialsStatus {
            get {
                return this.credentialsStatusField;
            }
            set {
                this.credentialsStatusField = value;
            }
        }

        /// <remarks/>
        public RequestStatus RequestStatus {
            get {
                return this.requestStatusField;
            }
            set {
                this.requestStatusField = value;
            }
        }
    }
}

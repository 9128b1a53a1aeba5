namespace GnssFwUpload.WebReference
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://xml.dravirix.com/schemas/soap/FirmwareService")]
    public class URLRequest {

        private URLRequestBODY uRLRequestBODYField;

        /// <remarks/>
        public URLRequestBODY URLRequestBODY {
            get {
                return this.uRLRequestBODYField;
            }
            set {
                this.uRLRequestBODYField = value;
            }
        }
    }
}

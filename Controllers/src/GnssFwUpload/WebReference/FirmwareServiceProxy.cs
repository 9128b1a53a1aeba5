namespace GnssFwUpload.WebReference
{
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <summary>
    /// SOAP client of the firmware service: URL asks for the download address of a firmware that
    /// fits the device in the request. The endpoint is Controllers.Config FwUri.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name="FirmwareServiceBinding", Namespace="http://xml.dravirix.com/schemas/soap/FirmwareService")]
    public class FirmwareService : SoapHttpClientProtocol {

        /// <remarks/>
        public FirmwareService() {
            this.Url = Controllers.Config.Instance.FwUri;
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("http://xml.dravirix.com/schemas/soap/FirmwareService#URL", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Bare)]
        [return: XmlElementAttribute("URLResponse", Namespace="http://xml.dravirix.com/schemas/soap/FirmwareService")]
        public URLResponse URL([XmlElementAttribute(Namespace="http://xml.dravirix.com/schemas/soap/FirmwareService")] URLRequest URLRequest) {
            object[] results = this.Invoke("URL", new object[] {
                        URLRequest});
            return ((URLResponse)(results[0]));
        }
    }
}

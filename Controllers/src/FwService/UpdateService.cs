namespace FwService
{
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <summary>
    /// SOAP client of the update service: GetUpdateInfo asks for the release of an application
    /// (a firmware, named by its UUID) in a given mode. The endpoint is Controllers.Config FwUri.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name="UpdateServiceBinding", Namespace="http://xml.dravirix.com/schemas/soap/UpdateService")]
    public class UpdateService : SoapHttpClientProtocol
    {
        /// <remarks/>
        public UpdateService()
        {
            this.Url = Controllers.Config.Instance.FwUri;
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("http://xml.dravirix.com/schemas/soap/UpdateService#GetUpdateInfo",
            RequestNamespace="http://xml.dravirix.com/schemas/soap/UpdateService",
            ResponseNamespace="http://xml.dravirix.com/schemas/soap/UpdateService",
            Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("UpdateInfo")]
        public UpdateInfo GetUpdateInfo(string uuid, mode mode)
        {
            object[] results = this.Invoke("GetUpdateInfo", new object[] {
                        uuid,
                        mode});
            return ((UpdateInfo)(results[0]));
        }
    }
}

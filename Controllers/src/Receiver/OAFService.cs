namespace Controllers.Receiver
{
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://dravirix.com/services/OAFService", ConfigurationName="OAFServiceInterface")]
    public interface OAFServiceInterface
    {
        
        // CODEGEN: Generating message contract since the wrapper name (LatestOAF1) of message LatestOAF1 does not match the default value (LatestOAF)
        [System.ServiceModel.OperationContractAttribute(Action="http://wsdl.dravirix.com/OAFService", ReplyAction="http://dravirix.com/services/OAFService/OAFServiceInterface/LatestOAFResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        LatestOAFResponse1 LatestOAF(LatestOAF1 request);
        
        // CODEGEN: Generating message contract since the wrapper name (DownloadLatestOAF1) of message DownloadLatestOAF1 does not match the default value (DownloadLatestOAF)
        [System.ServiceModel.OperationContractAttribute(Action="http://wsdl.dravirix.com/OAFService", ReplyAction="http://dravirix.com/services/OAFService/OAFServiceInterface/DownloadLatestOAFRespons" +
            "e")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        DownloadLatestOAFResponse1 DownloadLatestOAF(DownloadLatestOAF1 request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.dravirix.com/schemas/soap/OAFService")]
    public enum AuthStatus
    {
        
        successful,
        
        invalid_machine_id,
        
        access_is_denied,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.dravirix.com/schemas/soap/OAFService")]
    public enum OAFReady
    {
        
        yes,
        
        no,
    }
}

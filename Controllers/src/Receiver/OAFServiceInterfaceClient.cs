namespace Controllers.Receiver
{
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="LatestOAF1", WrapperNamespace="http://xml.dravirix.com/schemas/soap/OAFService", IsWrapped=true)]
    public partial class LatestOAF1
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://xml.dravirix.com/schemas/soap/OAFService", Order=0)]
        public string receiver_id;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://xml.dravirix.com/schemas/soap/OAFService", Order=1)]
        public string machine_id;
        
        public LatestOAF1()
        {
        }
        
        public LatestOAF1(string receiver_id, string machine_id)
        {
            this.receiver_id = receiver_id;
            this.machine_id = machine_id;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="LatestOAFResponse", WrapperNamespace="http://xml.dravirix.com/schemas/soap/OAFService", IsWrapped=true)]
    public partial class LatestOAFResponse1
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://xml.dravirix.com/schemas/soap/OAFService", Order=0)]
        public AuthStatus status;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://xml.dravirix.com/schemas/soap/OAFService", Order=1)]
        public OAFReady ready;
        
        public LatestOAFResponse1()
        {
        }
        
        public LatestOAFResponse1(AuthStatus status, OAFReady ready)
        {
            this.status = status;
            this.ready = ready;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DownloadLatestOAF1", WrapperNamespace="http://xml.dravirix.com/schemas/soap/OAFService", IsWrapped=true)]
    public partial class DownloadLatestOAF1
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://xml.dravirix.com/schemas/soap/OAFService", Order=0)]
        public string receiver_id;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://xml.dravirix.com/schemas/soap/OAFService", Order=1)]
        public string machine_id;
        
        public DownloadLatestOAF1()
        {
        }
        
        public DownloadLatestOAF1(string receiver_id, string machine_id)
        {
            this.receiver_id = receiver_id;
            this.machine_id = machine_id;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DownloadLatestOAFResponse", WrapperNamespace="http://xml.dravirix.com/schemas/soap/OAFService", IsWrapped=true)]
    public partial class DownloadLatestOAFResponse1
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://xml.dravirix.com/schemas/soap/OAFService", Order=0)]
        public AuthStatus status;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://xml.dravirix.com/schemas/soap/OAFService", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("option")]
        public option[] options;
        
        public DownloadLatestOAFResponse1()
        {
        }
        
        public DownloadLatestOAFResponse1(AuthStatus status, option[] options)
        {
            this.status = status;
            this.options = options;
        }
    }
    
    /// <summary>
    /// One option line of the receiver's option authorization file, sent to the receiver as is.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.dravirix.com/schemas/soap/OAFService")]
    public partial class option
    {
        
        private string dataField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string data
        {
            get
            {
                return this.dataField;
            }
            set
            {
                this.dataField = value;
            }
        }
    }
    
    /// <summary>
    /// WCF client of the OAF service; the caller supplies the binding and the address.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public partial class OAFServiceInterfaceClient : System.ServiceModel.ClientBase<OAFServiceInterface>, OAFServiceInterface
    {
        
        public OAFServiceInterfaceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        public LatestOAFResponse1 LatestOAF(LatestOAF1 request)
        {
            return base.Channel.LatestOAF(request);
        }
        
        public DownloadLatestOAFResponse1 DownloadLatestOAF(DownloadLatestOAF1 request)
        {
            return base.Channel.DownloadLatestOAF(request);
        }
    }
}

namespace FwService
{
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void GetUpdateInfoCompletedEventHandler(object sender, GetUpdateInfoCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void DownloadUpdateInfoCompletedEventHandler(object sender, DownloadUpdateInfoCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.dravirix.com/schemas/soap/UpdateService")]
    public enum InstallerType
    {
        
        full,
        
        patch,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.dravirix.com/schemas/soap/UpdateService")]
    public enum mode
    {
        common,
        
        release,
        
        prerelease,
        
        testing,
        
        development,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.dravirix.com/schemas/soap/UpdateService")]
    public enum ApplicationStatus
    {
        newversion,

        noupdate,

        unknownapplication,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.dravirix.com/schemas/soap/UpdateService")]
    public enum IsActive
    {
        
        yes,
        
        no,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.dravirix.com/schemas/soap/UpdateService")]
    public enum AuthStatus
    {
        
        successful,
        
        invalid_machine_id,
        
        access_is_denied,
    }
}

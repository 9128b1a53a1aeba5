namespace GnssFwUpload.WebReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    public delegate void URLCompletedEventHandler(object sender, URLCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.dravirix.com/schemas/soap/FirmwareService")]
    public enum branch {
        
        Alpha,
        
        Beta,
        
        Release,
        
        Development,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.dravirix.com/schemas/soap/FirmwareService")]
    public enum RequestStatus {
        
        successful,
        
        failed,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.dravirix.com/schemas/soap/FirmwareService")]
    public enum versiontype {
        
        Stable,
        
        Latest,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xml.dravirix.com/schemas/soap/FirmwareService")]
    public enum CredentialsStatus {
        
        successful,
        
        failed,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    public delegate void GetFileCompletedEventHandler(object sender, GetFileCompletedEventArgs e);
}

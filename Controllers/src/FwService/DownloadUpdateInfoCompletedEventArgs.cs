namespace FwService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DownloadUpdateInfoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        internal DownloadUpdateInfoCompletedEventArgs(System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
        }
    }
}

namespace GnssFwUpload.WebReference
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetFileCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        internal GetFileCompletedEventArgs(System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
        }
    }
}

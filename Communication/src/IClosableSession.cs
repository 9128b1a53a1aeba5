using System.Threading.Tasks;

namespace Communication
{
    /// <summary>
    /// An async closable communication resource
    /// </summary>
    public interface IClosableSession
    {
        ///<returns>Returns an awaitablle Task</returns>			
        Task CloseSessionAsync();

        ///<summary>
        ///Check if port is opened
        ///</summary>
        ///<returns>Returns true if port was opened  </returns>
        bool IsOpened { get; }
    }
}

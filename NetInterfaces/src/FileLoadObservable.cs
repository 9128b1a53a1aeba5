using Utilities;

namespace NetInterfaces
{

    // this is the observable class
    public class FileLoadObservable : Observable<IFileLoadStatus>
    {
        // Sends a message by calling the Notify method defined in the base class
        public void Update(IFileLoadStatus value)
        {
            // Every observer of the base Observable receives the same status object, not a copy,
            // so a change to it later is seen by all of them.
            Notify(value);
        }
    }
}

/*
 * Lets port code push PortState updates, completion and errors to subscribers through the notify
 * methods of the Observable base.
 */
using System;
using Utilities;

namespace Communication {
    public class PortObservable : Observable<PortState> {
        public void Update(PortState state) {
            Notify(state);
        }

        public void Completed() {
            NotifyCompleted();
        }

        public void Error(Exception ex) {
            NotifyError(ex);
        }
    }
}

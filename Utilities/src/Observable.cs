/*
 * Keeps a list of observers and pushes values, errors and completion to each of them while holding
 * one lock, which it shares with the unsubscribe handles. Subscribe adds an observer at most once
 * and returns a handle whose Dispose takes that same lock to remove it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    public class Observable<T> : IObservable<T>
    {
        /// <summary>
        /// Read and changed only inside _locker, both here and through every Unsubscriber, which
        /// holds a reference to this same list.
        /// </summary>
        private List<IObserver<T>> observers;
        private readonly object _locker = new object();

        public Observable()
        {
            observers = new List<IObserver<T>>();
        }


        public void Notify(T obj)
        {
            // C# locks are reentrant, so an observer running on this thread can call Subscribe or
            // dispose its handle inside a callback, while other threads wait until the loop
            // finishes.
            lock (_locker)
            {
                // Walks a snapshot copy, so an observer may subscribe or unsubscribe from inside
                // OnNext without breaking the loop.
                foreach (var observer in observers.ToList())
                {
                    observer.OnNext(obj);
                }
            }
        }

        public void NotifyError(Exception ex)
        {
            lock (_locker)
            {
                foreach (var observer in observers.ToList())
                {
                    observer.OnError(ex);
                }
            }
        }

        public void NotifyCompleted()
        {
            lock (_locker)
            {
                foreach (var observer in observers.ToList())
                {
                    observer.OnCompleted();
                }
            }
        }



        public IDisposable Subscribe(IObserver<T> observer)
        {
            lock (_locker)
            {
                // A repeated Subscribe leaves a single entry but still returns a new handle, and
                // disposing any one of those handles removes that entry.
                if (!observers.Contains(observer))
                    observers.Add(observer);
            }
            return new Unsubscriber(observers, observer, _locker);
        }

        private class Unsubscriber : IDisposable
        {
            private List<IObserver<T>> _observers;
            private readonly  IObserver<T> _observer;
            /// <summary>
            /// The observable's lock, so removal waits for a notification in progress.
            /// </summary>
            private readonly object _locker;

            public Unsubscriber(List<IObserver<T>> observers, IObserver<T> observer, object locker)
            {
                this._observers = observers;
                this._observer = observer;
                this._locker = locker;
            }

            public void Dispose()
            {
                lock (_locker)
                {
                    // The Contains check makes a second Dispose do nothing.
                    if (_observer != null && _observers.Contains(_observer))
                        _observers.Remove(_observer);
                }
            }
        }

      




    }
}

using System;
using System.Collections.Generic;
using Utilities;
using Xunit;

namespace NetViewModem.Tests.UtilitiesTests
{
    public class ObservableTests
    {
        /// <summary>
        /// Hears one value or one error, then ends its own subscription from inside the handler.
        /// </summary>
        private class HearsOnce : IObserver<int>
        {
            public IDisposable Subscription;
            public readonly List<object> Heard = new List<object>();

            public void OnNext(int value)
            {
                Heard.Add(value);
                Subscription.Dispose();
            }

            public void OnError(Exception error)
            {
                Heard.Add(error);
                Subscription.Dispose();
            }

            public void OnCompleted()
            {
            }
        }

        [Fact]
        public void AnObserverLeavingFromItsHandlerLetsTheOthersHearIt()
        {
            var error = new TimeoutException();
            foreach (var notify in new Action<Observable<int>>[] { o => o.Notify(1), o => o.NotifyError(error) })
            {
                var observable = new Observable<int>();
                var first = new HearsOnce();
                var second = new HearsOnce();
                first.Subscription = observable.Subscribe(first);
                second.Subscription = observable.Subscribe(second);

                notify(observable);
                notify(observable);

                Assert.Single(first.Heard);
                Assert.Equal(first.Heard, second.Heard);
            }
        }
    }
}

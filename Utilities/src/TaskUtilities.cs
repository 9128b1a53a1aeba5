// ReSharper disable once CheckNamespace

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Utilities
{
    public static class TaskUtilities
    {

        /// <summary>
        /// Loops as wait-then-act: each round waits one period and then runs action, until the
        /// token is cancelled. Cancellation during the wait ends the loop without a final run.
        /// Exceptions from action are outside the try, so they end the loop and surface through the
        /// returned task.
        /// </summary>
        public static async Task Run(Action action, TimeSpan period, CancellationToken cancellationToken)
        {
            while (true)
            {
                try
                {
                    // Cancellation before the wait throws OperationCanceledException here, and the
                    // general catch turns it into a normal exit.
                    cancellationToken.ThrowIfCancellationRequested();

                    if (cancellationToken.IsCancellationRequested)
                    { break; }

                    await Task.Delay(period, cancellationToken);
                }
                catch (TaskCanceledException ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex);
                    break;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex);
                    break;
                }

                action();
            }
        }

        public static async Task Run(Action action, Func<TimeSpan> timeoutAction, CancellationToken cancellationToken)
        {
            while (true)
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    if (cancellationToken.IsCancellationRequested)
                    { break; }

                    // The delay is fetched again each round, so the interval can change between
                    // runs. A negative value other than minus one millisecond makes Task.Delay
                    // throw, which stops the loop.
                    await Task.Delay(timeoutAction(), cancellationToken);
                }
                catch (TaskCanceledException ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex);
                    break;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex);
                    break;
                }

                action();
            }
        }

        /// <summary>
        /// A null source is ignored. Otherwise the source is cancelled if needed and then disposed,
        /// so it cannot be reused, and any exception is logged instead of thrown.
        /// </summary>
        public static void CancelToken(this CancellationTokenSource cancellationTokenSource)
        {
            try
            {
                if (cancellationTokenSource == null) return;

                if (!cancellationTokenSource.IsCancellationRequested && cancellationTokenSource.Token.CanBeCanceled) cancellationTokenSource.Cancel();
                
                cancellationTokenSource.Dispose();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
                Logger.TraceError(ex);
            }
        }
    }
}

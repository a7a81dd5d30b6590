/*
 * Holds one shared cancellation source for the running scan behind a lock. When no source is set,
 * nothing counts as cancelled.
 */
using System.Threading;

namespace RalriNia.Controller.Utilities.Prefetch
{
    /// <summary>
    /// The cancellation of the running scan. Every member is safe before Init and after CleanUp:
    /// then nothing is cancelled.
    /// </summary>
    public static class AsyncHelper
    {
        private static CancellationTokenSource cancellationTokenSource;
        private static readonly object locker = new object();

        public static void Init(CancellationTokenSource cts)
        {
            // Replaces the previous source without cancelling or disposing it.
            lock (locker)
                cancellationTokenSource = cts;
        }

        public static bool IsCancellationRequested()
        {
            lock (locker)
                return cancellationTokenSource?.IsCancellationRequested ?? false;
        }

        public static void ThrowIfCancellationRequested()
        {
            // Throws OperationCanceledException out of the caller's work.
            lock (locker)
                cancellationTokenSource?.Token.ThrowIfCancellationRequested();
        }

        public static void CancelToken()
        {
            lock (locker)
                cancellationTokenSource?.Cancel();
        }

        public static void CleanUp()
        {
            lock (locker)
            {
                // Cleared after disposal, so later calls see no source instead of a disposed one.
                cancellationTokenSource?.Dispose();
                cancellationTokenSource = null;
            }
        }
    }
}

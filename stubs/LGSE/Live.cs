// Stand-in for the studio engine's async session watcher (LGSE.Live.ThreadSession): reports, from
// Update, when an asynchronous session operation has completed.
using System;
using Microsoft.Xna.Framework;

namespace LGSE.Live
{
    public class OperationCompletedEventArgs : EventArgs
    {
        public IAsyncResult AsyncResult { get; }

        public OperationCompletedEventArgs(IAsyncResult asyncResult)
        {
            AsyncResult = asyncResult;
        }
    }

    public class ThreadSession
    {
        readonly IAsyncResult asyncResult;
        bool hasCompleted;

        public event EventHandler<OperationCompletedEventArgs> OperationCompleted;

        public ThreadSession(IAsyncResult asyncResult)
        {
            this.asyncResult = asyncResult;
        }

        /// <summary>Raises OperationCompleted once, on the calling thread, after the operation completes.</summary>
        public void Update(Game game)
        {
            if (hasCompleted || !asyncResult.IsCompleted) { return; }
            hasCompleted = true;
            OperationCompleted?.Invoke(this, new OperationCompletedEventArgs(asyncResult));
        }
    }
}

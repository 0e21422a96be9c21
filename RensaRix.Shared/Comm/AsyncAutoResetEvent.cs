using System.Collections.Generic;
using System.Threading.Tasks;

namespace RensaRix.Shared
{
    /// <summary>
    /// An auto-reset event that is awaited instead of blocking. Set releases one waiter; with no
    /// waiter it stays signalled and the next WaitAsync completes at once and resets it.
    /// </summary>
    public class AsyncAutoResetEvent
    {
        private readonly Queue<TaskCompletionSource<bool>> p_Waiters = new Queue<TaskCompletionSource<bool>>();
        private bool p_Signaled;

        public Task WaitAsync()
        {
            lock (p_Waiters)
            {
                if (p_Signaled)
                {
                    p_Signaled = false;
                    return Task.FromResult(true);
                }
                // Continuations run off the thread that calls Set, so the Communicator's receiver
                // loop is not held up by the code awaiting the reply.
                TaskCompletionSource<bool> waiter = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                p_Waiters.Enqueue(waiter);
                return waiter.Task;
            }
        }

        public void Set()
        {
            TaskCompletionSource<bool> toRelease = null;
            lock (p_Waiters)
            {
                if (p_Waiters.Count > 0)
                {
                    toRelease = p_Waiters.Dequeue();
                }
                else if (!p_Signaled)
                {
                    p_Signaled = true;
                }
            }
            if (toRelease != null)
            {
                toRelease.SetResult(true);
            }
        }
    }
}

/*
 * Mutual exclusion for async code: LockAsync waits on a one-slot semaphore and yields a disposable
 * whose Dispose frees the slot, for use as using (await l.LockAsync()).
 */
using System;
using System.Threading.Tasks;
using System.Threading;

namespace SurgeonApp.Common
{
    public sealed class AsyncLock
    {
        private readonly Task<IDisposable> m_releaser;
        private readonly SemaphoreSlim m_semaphore = new SemaphoreSlim(1, 1);

        public AsyncLock()
        {
            // One releaser, wrapped in a completed task, is built up front and handed out on every
            // acquire.
            m_releaser = Task.FromResult((IDisposable)new Releaser(this));
        }

        public Task<IDisposable> LockAsync()
        {
            var wait = m_semaphore.WaitAsync();

            // When the slot was free, the cached completed task is returned without creating a
            // continuation.
            if (wait.IsCompleted)
            {
                return m_releaser;
            }
            else
            {
                return wait.ContinueWith((_, state) => (IDisposable)state, m_releaser.Result, CancellationToken.None,
				                         TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
            }
        }

        private sealed class Releaser : IDisposable
        {
            private readonly AsyncLock m_toRelease;

            internal Releaser(AsyncLock toRelease) { m_toRelease = toRelease; }

            /// <summary>
            /// Each Dispose releases one slot; releasing an already free slot makes SemaphoreSlim
            /// throw SemaphoreFullException, and the lock is not reentrant.
            /// </summary>
            public void Dispose() { m_toRelease.m_semaphore.Release(); }
        }
    }
}

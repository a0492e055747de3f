// Stand-in for the outside Com.Toolkit.ThreadEx library, which cannot be had: a background worker
// that runs one pass per queued value.
using System.Collections.Concurrent;
using System.Threading;

namespace Com.Toolkit.ThreadEx
{
    /// <summary>
    /// Register starts a background thread of that name; ChangeState queues a wake-up. The thread
    /// takes each queued value, calls OnStateChanged, and removes the value only after that pass,
    /// so SyncQueue.Count is 1 during a pass. A pass that leaves IsComplete true ends the thread.
    /// </summary>
    public abstract class SyncSimpleProcess<T>
    {
        private readonly AutoResetEvent _signal = new AutoResetEvent(false);

        public ConcurrentQueue<T> SyncQueue { get; } = new ConcurrentQueue<T>();

        protected abstract void OnStateChanged(TransferValueEvent<T> eventArgs);

        public void Register(string name)
        {
            new Thread(Run) { Name = name, IsBackground = true }.Start();
        }

        public void ChangeState(T value)
        {
            SyncQueue.Enqueue(value);
            _signal.Set();
        }

        private void Run()
        {
            while (true)
            {
                _signal.WaitOne();
                while (SyncQueue.TryPeek(out var value))
                {
                    var eventArgs = new TransferValueEvent<T>(value);
                    OnStateChanged(eventArgs);
                    SyncQueue.TryDequeue(out _);
                    if (eventArgs.IsComplete)
                    {
                        return;
                    }
                }
            }
        }
    }
}

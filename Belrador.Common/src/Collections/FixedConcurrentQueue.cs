using System.Collections.Concurrent;

namespace Belrador.Common.Collections
{
    /// <summary>
    /// Thread-safe queue that holds at most Size items: each Enqueue past that drops the oldest.
    /// </summary>
    public class FixedConcurrentQueue<T> : ConcurrentQueue<T>
    {
        private readonly object _SyncRoot = new object();

        public FixedConcurrentQueue(int size) => Size = size;

        public int Size { get; }

        public bool IsFull => Count >= Size;

        /// <summary>
        /// Hides ConcurrentQueue.Enqueue, so a call through a ConcurrentQueue reference does not trim.
        /// </summary>
        public new virtual void Enqueue(T obj)
        {
            lock (_SyncRoot)
            {
                base.Enqueue(obj);

                while (Count > Size && TryDequeue(out _)) { }
            }
        }

        public void Clear()
        {
            lock (_SyncRoot)
            {
                while (TryDequeue(out _)) { }
            }
        }
    }
}

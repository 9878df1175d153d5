/*
 * Wraps a Queue<T> behind a ReaderWriterLockSlim so that several threads can share it. Calls that
 * only look at the queue take the read lock and may run together, while Enqueue, Dequeue, Clear
 * and TrimExcess take the write lock alone. Enumeration walks a snapshot copy, so the queue can
 * change while a caller iterates. Each call is atomic on its own, but a sequence such as checking
 * Count and then calling Dequeue is not, so callers that need that must arrange their own
 * exclusion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace FH950_Sensor
{
    public class ThreadSafeQueue<T> : ICollection
    {
        private const bool DebuggingEnabled = false;

        private readonly Queue<T> m_Queue;
        private readonly ReaderWriterLockSlim m_Lock = new ReaderWriterLockSlim();
        /// <summary>
        /// Returned by SyncRoot. The queue's own methods lock m_Lock and never this object, so
        /// locking SyncRoot does not block them.
        /// </summary>
        private readonly object m_SyncRoot = new object();

        public ThreadSafeQueue()
        {
            m_Queue = new Queue<T>();
        }

        public ThreadSafeQueue(int capacity)
        {
            m_Queue = new Queue<T>(capacity);
        }

        /// <summary>
        /// The collection is copied at construction, so later changes to it are not seen.
        /// </summary>
        public ThreadSafeQueue(IEnumerable<T> collection)
        {
            m_Queue = new Queue<T>(collection);
        }

        public void Clear()
        {
            m_Lock.EnterWriteLock();
            try
            {
                m_Queue.Clear();
            }
            finally
            {
                m_Lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// The snapshot is taken when iteration begins, on the first MoveNext rather than when
        /// GetEnumerator is called. The lock is released before any item is yielded.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            Queue<T> copy;
            m_Lock.EnterReadLock();
            try
            {
                copy = new Queue<T>(m_Queue);
            }
            finally
            {
                m_Lock.ExitReadLock();
            }

            foreach (T item in copy)
            {
                yield return item;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            Queue<T> copy;
            m_Lock.EnterReadLock();
            try
            {
                copy = new Queue<T>(m_Queue);
            }
            finally
            {
                m_Lock.ExitReadLock();
            }

            foreach (T item in copy)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Goes through ToArray so the items can be copied into an untyped Array, whose element
        /// type must accept T.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            m_Lock.EnterReadLock();

            try
            {
                m_Queue.ToArray().CopyTo(array, index);
            }
            finally
            {
                m_Lock.ExitReadLock();
            }
        }

        public void CopyTo(T[] array, int index)
        {
            m_Lock.EnterReadLock();

            try
            {
                m_Queue.CopyTo(array, index);
            }
            finally
            {
                m_Lock.ExitReadLock();
            }
        }

        public int Count
        {
            get {
                m_Lock.EnterReadLock();

                try
                {
                    return m_Queue.Count;
                }
                finally
                {
                    m_Lock.ExitReadLock();
                }
            }
        }

        public bool IsSynchronized
        {
            get { return true; }
        }

        public object SyncRoot
        {
            get { return m_SyncRoot; }
        }

        // Synchronized methods
        public void Enqueue(T item)
        {
            m_Lock.EnterWriteLock();
            try
            {
                m_Queue.Enqueue(item);
            }
            finally
            {
                m_Lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// On an empty queue, Queue&lt;T&gt;.Dequeue throws InvalidOperationException, and the
        /// finally block still releases the write lock.
        /// </summary>
        public T Dequeue()
        {
            m_Lock.EnterWriteLock();
            try
            {
                return m_Queue.Dequeue();
            }
            finally
            {
                m_Lock.ExitWriteLock();
            }
        }

        public bool Contains(T item)
        {
            m_Lock.EnterReadLock();
            try
            {
                return m_Queue.Contains(item);
            }
            finally
            {
                m_Lock.ExitReadLock();
            }
        }

        /// <summary>
        /// Like Dequeue, this throws on an empty queue. It holds only the read lock, since nothing
        /// is removed.
        /// </summary>
        public T Peek()
        {
            m_Lock.EnterReadLock();
            try
            {
                return m_Queue.Peek();
            }
            finally
            {
                m_Lock.ExitReadLock();
            }
        }

        public T[] ToArray()
        {
            m_Lock.EnterReadLock();

            try
            {
                return m_Queue.ToArray();
            }
            finally
            {
                m_Lock.ExitReadLock();
            }
        }

        public void TrimExcess()
        {
            m_Lock.EnterWriteLock();
            try
            {
                m_Queue.TrimExcess();
            }
            finally
            {
                m_Lock.ExitWriteLock();
            }
        }
    }
}

// Stand-in for the maker's SelsaRen.Common.OneOnOneBoundedBuffer: a bounded queue between one
// producer and one consumer.
using System.Collections.Generic;
using System.Threading;

namespace SelsaRen.Common
{
    public sealed class OneOnOneBoundedBuffer<T> where T : class
    {
        private readonly Queue<T> m_items = new Queue<T>();
        private readonly int m_capacity;
        private bool m_endEnqueued;

        public OneOnOneBoundedBuffer(int capacity)
        {
            m_capacity = capacity;
        }

        /// <summary>
        /// True once the consumer has taken the end mark.
        /// </summary>
        public bool EndIsDequeued { get; private set; }

        /// <summary>
        /// Waits while the buffer is full.
        /// </summary>
        public void Enqueue(T item)
        {
            lock (m_items)
            {
                while (m_items.Count >= m_capacity)
                    Monitor.Wait(m_items);
                m_items.Enqueue(item);
                Monitor.PulseAll(m_items);
            }
        }

        public void EnqueueEnd()
        {
            lock (m_items)
            {
                m_endEnqueued = true;
                Monitor.PulseAll(m_items);
            }
        }

        /// <summary>
        /// Waits for an item; returns null when the end mark is taken.
        /// </summary>
        public T Dequeue()
        {
            lock (m_items)
            {
                while (m_items.Count == 0 && !m_endEnqueued)
                    Monitor.Wait(m_items);
                Monitor.PulseAll(m_items);
                if (m_items.Count > 0)
                    return m_items.Dequeue();
                EndIsDequeued = true;
                return null;
            }
        }
    }
}

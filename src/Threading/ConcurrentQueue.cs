/*
 * Wraps a Queue<T> so several threads can share it; every member locks the inner queue, and each
 * change pulses all threads waiting on it so blocked readers recheck.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace ValvoVel.Threading
{
    public class ConcurrentQueue<T>
    {
        Queue<T> queue;

        public ConcurrentQueue()
        {
            queue = new Queue<T>();
        }

        public int Size
        {
            get 
            {
                int result = 0;
                lock (queue)
                {
                    result = queue.Count;
                }
                return result; 
            }
        }

        public void Enqueue(T item)
        {
            lock (queue)
            {
                queue.Enqueue(item);
                Monitor.PulseAll(queue);
            }
        }

        /// <summary>
        /// Does not wait; an empty queue makes Queue&lt;T&gt;.Dequeue throw
        /// InvalidOperationException.
        /// </summary>
        public T Dequeue()
        {
            T t = default(T);
            lock (queue)
            {
                t = queue.Dequeue();
                Monitor.PulseAll(queue);
            }
            return t;
        }

        /// <summary>
        /// Blocks until an item is available, woken by Enqueue's PulseAll.
        /// </summary>
        public T TryDequeue()
        {
            T t = default(T);
            lock (queue)
            {
                while (queue.Count == 0)
                    Monitor.Wait(queue);

                t = queue.Dequeue();
                Monitor.PulseAll(queue);
            }
            return t;
        }

        /// <summary>
        /// interval bounds only each single wait; the loop keeps waiting, so this returns only once
        /// an item arrives.
        /// </summary>
        public T TryDequeue(int interval)
        {
            T t = default(T);
            lock (queue)
            {
                while (queue.Count == 0)
                    Monitor.Wait(queue, interval);

                t = queue.Dequeue();
                Monitor.PulseAll(queue);
            }
            return t;
        }
    }
}

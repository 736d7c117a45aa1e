/*
 * Runs posted callbacks on a fixed set of STA background threads, taking them first in, first out
 * from a bounded queue. One lock on the queue guards all state and serves as the monitor for both
 * waits, workers waiting for work and posters for room, so every change pulses all waiters. Start
 * must run before posted work is taken.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Fensanix.Foundation.Diagnostics;

namespace Fensanix.Foundation.Threading
{
    /// <summary>
    /// A fixed number of single-threaded-apartment threads that run posted callbacks in order of
    /// posting.
    /// </summary>
    public class STAThreadPool
    {
        private static readonly ILog s_log = LogProvider.GetLogger(typeof(STAThreadPool));

        private readonly int m_threadCount;
        private readonly int m_maxQueueLength;
        private readonly string m_name;
        private readonly Queue<KeyValuePair<WaitCallback, object>> m_queue = new Queue<KeyValuePair<WaitCallback, object>>();
        private readonly List<Thread> m_threads = new List<Thread>();
        private bool m_running;

        public STAThreadPool(int threadCount, int maxQueueLength, string name)
        {
            m_threadCount = threadCount;
            m_maxQueueLength = maxQueueLength;
            m_name = name;
        }

        public void Start()
        {
            lock (m_queue)
            {
                if (m_running) return;
                m_running = true;
                for (int i = 0; i < m_threadCount; i++)
                {
                    // Background threads do not keep the process alive; the apartment state has to
                    // be set before the thread starts.
                    var thread = new Thread(Work) { IsBackground = true, Name = m_name + " " + i };
                    thread.SetApartmentState(ApartmentState.STA);
                    m_threads.Add(thread);
                    thread.Start();
                }
            }
        }

        /// <summary>
        /// Queues the callback; a full queue makes the caller wait for room.
        /// </summary>
        public void PostRequest(WaitCallback callback, object state)
        {
            // With a limit of 2 and two queued, a third poster waits, releasing the lock, until a
            // worker's dequeue pulses.
            lock (m_queue)
            {
                while (m_queue.Count >= m_maxQueueLength) Monitor.Wait(m_queue);
                m_queue.Enqueue(new KeyValuePair<WaitCallback, object>(callback, state));
                Monitor.PulseAll(m_queue);
            }
        }

        /// <summary>
        /// Lets the running callbacks finish and ends the threads; queued work is dropped.
        /// </summary>
        public void Stop()
        {
            lock (m_queue)
            {
                m_running = false;
                m_queue.Clear();
                Monitor.PulseAll(m_queue);
            }
            foreach (Thread thread in m_threads)
            {
                // A callback that calls Stop skips joining its own thread, which would never
                // return.
                if (thread != Thread.CurrentThread) thread.Join();
            }
            m_threads.Clear();
        }

        private void Work()
        {
            while (true)
            {
                KeyValuePair<WaitCallback, object> request;
                lock (m_queue)
                {
                    while (m_running && m_queue.Count == 0) Monitor.Wait(m_queue);
                    // Checked after the wait so that Stop, which clears and pulses, makes every
                    // idle worker return.
                    if (!m_running) return;
                    request = m_queue.Dequeue();
                    // Wakes posters waiting for room.
                    Monitor.PulseAll(m_queue);
                }
                try
                {
                    // Runs outside the lock so others can proceed; an exception is logged and the
                    // worker keeps serving.
                    request.Key(request.Value);
                }
                catch (Exception ex)
                {
                    s_log.Error("Posted request of " + m_name + " failed", ex);
                }
            }
        }
    }
}

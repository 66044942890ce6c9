using System;
using System.Collections.Concurrent;
using System.Threading;

namespace GraphicsEngine
{
    /// <summary>
    /// Runs the calls handed to it, in order, on a thread of its own
    /// </summary>
    public class GraphicsDispatcher
    {
        private static readonly Lazy<GraphicsDispatcher> s_Current = new Lazy<GraphicsDispatcher>(() => new GraphicsDispatcher());
        private readonly BlockingCollection<Action> m_Queue = new BlockingCollection<Action>();

        private GraphicsDispatcher()
        {
            var t = new Thread(() =>
            {
                foreach (var a in m_Queue.GetConsumingEnumerable())
                    a();
            });
            t.IsBackground = true;
            t.Start();
        }

        public static GraphicsDispatcher Current
        {
            get { return s_Current.Value; }
        }

        public static bool IsThreadSTA()
        {
            return Thread.CurrentThread.GetApartmentState() == ApartmentState.STA;
        }

        /// <summary>
        /// Runs the call on the dispatcher and waits for it; its exception is thrown here
        /// </summary>
        public void Invoke(WaitCallback callback)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                m_Queue.Add(() =>
                {
                    try
                    {
                        callback(null);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if ((object)error != null)
                throw error;
        }

        /// <summary>
        /// Queues the call on the dispatcher and returns at once
        /// </summary>
        public void BeginInvoke(WaitCallback callback)
        {
            m_Queue.Add(() => callback(null));
        }
    }
}

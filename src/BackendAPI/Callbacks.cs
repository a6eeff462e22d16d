namespace BackendAPI
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Done actions of finished requests wait here until the main thread runs them.
    /// </summary>
    public static class Callbacks
    {
        private static readonly Queue<Action> pending = new Queue<Action>();

        /// <summary>
        /// Queues a done action for the main thread.
        /// </summary>
        internal static void Enqueue(Action callback)
        {
            lock (pending)
            {
                pending.Enqueue(callback);
            }
        }

        /// <summary>
        /// Runs the queued done actions; called each frame on the main thread.
        /// </summary>
        public static void InvokePending()
        {
            while (true)
            {
                Action callback;
                lock (pending)
                {
                    if (pending.Count == 0)
                    {
                        return;
                    }
                    callback = pending.Dequeue();
                }
                callback();
            }
        }
    }
}

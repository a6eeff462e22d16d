using System;
using System.Collections.Generic;

namespace CalmScript
{
    /// <summary>
    /// Output flow of a node: triggering it runs the nodes connected to it, and Completed fires
    /// once they have all finished (at once when none is connected).
    /// </summary>
    public class TriggerPort
    {
        private readonly List<ScriptAction> connected = new List<ScriptAction>();

        /// <summary>
        /// Fires when everything the trigger started has finished.
        /// </summary>
        public event Action<TriggerPort> Completed;

        /// <summary>
        /// Connects a node to run when the port is triggered.
        /// </summary>
        public void Connect(ScriptAction action)
        {
            connected.Add(action);
        }

        /// <summary>
        /// Runs the connected nodes on the executor.
        /// </summary>
        public void Trigger(ScriptExecutor executor)
        {
            int pending = connected.Count;
            if (pending == 0)
            {
                Completed?.Invoke(this);
                return;
            }
            foreach (ScriptAction action in connected.ToArray())
            {
                executor.Execute(action, () =>
                {
                    pending--;
                    if (pending == 0)
                    {
                        Completed?.Invoke(this);
                    }
                });
            }
        }
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Runs nodes: starts a node, ticks its Update every frame until it is done, then calls what
    /// waits for it. A graph's nodes run on the executor of the object the graph is on.
    /// </summary>
    public class ScriptExecutor : MonoBehaviour
    {
        private readonly List<KeyValuePair<ScriptAction, Action>> running = new List<KeyValuePair<ScriptAction, Action>>();

        /// <summary>
        /// Starts the node; onDone is called when it has finished.
        /// </summary>
        public void Execute(ScriptAction action, Action onDone = null)
        {
            running.Add(new KeyValuePair<ScriptAction, Action>(action, onDone));
            action.Start(this);
            FinishDone();
        }

        /// <summary>
        /// Whether the node is still running here.
        /// </summary>
        public bool IsRunning(ScriptAction action)
        {
            return running.Exists(r => r.Key == action);
        }

        private void Update()
        {
            foreach (KeyValuePair<ScriptAction, Action> entry in running.ToArray())
            {
                if (!entry.Key.IsDone)
                {
                    entry.Key.Update(Time.deltaTime);
                }
            }
            FinishDone();
        }

        private void FinishDone()
        {
            foreach (KeyValuePair<ScriptAction, Action> entry in running.ToArray())
            {
                if (entry.Key.IsDone && running.Remove(entry))
                {
                    entry.Key.Finish();
                    entry.Value?.Invoke();
                }
            }
        }
    }
}

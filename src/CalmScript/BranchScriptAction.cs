using System.Collections.Generic;

namespace CalmScript
{
    /// <summary>
    /// A node that ends by taking one of two branches.
    /// </summary>
    public abstract class BranchScriptAction : ScriptAction
    {
        private readonly List<ScriptAction> onTrue = new List<ScriptAction>();
        private readonly List<ScriptAction> onFalse = new List<ScriptAction>();

        /// <summary>
        /// The branch taken on the last run: true, false, or null before one is taken.
        /// </summary>
        public bool? BranchTaken { get; private set; }

        /// <summary>
        /// Connects a node to the true (or false) branch.
        /// </summary>
        public void ConnectBranch(bool branch, ScriptAction action)
        {
            (branch ? onTrue : onFalse).Add(action);
        }

        /// <summary>
        /// Ends the node through the true branch.
        /// </summary>
        protected void ExecuteOnTrue()
        {
            Take(true, onTrue);
        }

        /// <summary>
        /// Ends the node through the false branch.
        /// </summary>
        protected void ExecuteOnFalse()
        {
            Take(false, onFalse);
        }

        private void Take(bool branch, List<ScriptAction> next)
        {
            BranchTaken = branch;
            ScriptExecutor executor = CurrentExecutor;
            SetAsDone();
            foreach (ScriptAction action in next)
            {
                executor.Execute(action);
            }
        }
    }
}

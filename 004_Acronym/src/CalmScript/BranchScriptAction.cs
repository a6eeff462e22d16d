namespace CalmScript
{
    /// <summary>
    /// A node that ends by taking one of two branches.
    /// </summary>
    public abstract class BranchScriptAction : ScriptAction
    {
        /// <summary>
        /// The branch taken on the last run: true, false, or null before one is taken.
        /// </summary>
        public bool? BranchTaken { get; private set; }

        /// <summary>
        /// Ends the node through the true branch.
        /// </summary>
        protected void ExecuteOnTrue()
        {
            Take(true);
        }

        /// <summary>
        /// Ends the node through the false branch.
        /// </summary>
        protected void ExecuteOnFalse()
        {
            Take(false);
        }

        private void Take(bool branch)
        {
            BranchTaken = branch;
            SetAsDone();
        }
    }
}

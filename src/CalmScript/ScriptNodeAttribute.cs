using System;

namespace CalmScript
{
    /// <summary>
    /// Marks a class as a visual-script node, with its menu path and description.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ScriptNodeAttribute : Attribute
    {
        public ScriptNodeAttribute(string path, string description)
        {
            Path = path;
            Description = description;
        }

        /// <summary>
        /// Menu path of the node.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// What the node does.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Full name the class had before, so graphs saved with the old name still find it.
        /// </summary>
        public string OldClassFullName { get; set; }

        /// <summary>
        /// The Unity function the node wraps, for its documentation link.
        /// </summary>
        public string UnityDocsFunction { get; set; }
    }
}

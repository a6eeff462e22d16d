using System;

namespace CalmScript
{
    /// <summary>
    /// Marks a field of a node as a port, with the name graphs connect it by.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ScriptPortAttribute : Attribute
    {
        public ScriptPortAttribute(string name, string description)
        {
            Name = name;
            Description = description;
        }

        /// <summary>
        /// Name of the port in graphs.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// What the port carries.
        /// </summary>
        public string Description { get; private set; }
    }
}

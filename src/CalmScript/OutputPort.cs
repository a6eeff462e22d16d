namespace CalmScript
{
    /// <summary>
    /// Output of a node, read by what the graph connects to it.
    /// </summary>
    public class OutputPort<T> : IOutputPort
    {
        /// <summary>
        /// The value the node produced.
        /// </summary>
        public T Value { get; set; }

        object IOutputPort.Value
        {
            get { return Value; }
        }
    }

    /// <summary>
    /// An output port read by name from a graph.
    /// </summary>
    internal interface IOutputPort
    {
        object Value { get; }
    }
}

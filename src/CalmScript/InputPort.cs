namespace CalmScript
{
    /// <summary>
    /// Input of a node: the value a graph connects to it, or the default it was made with.
    /// </summary>
    public class InputPort<T> : IInputPort
    {
        private T value;
        private bool isSet;

        public InputPort()
        {
        }

        public InputPort(T defaultValue)
        {
            value = defaultValue;
        }

        /// <summary>
        /// The connected value, else the default.
        /// </summary>
        public T GetValue()
        {
            return value;
        }

        /// <summary>
        /// Whether a graph has given the port a value.
        /// </summary>
        public bool IsSet()
        {
            return isSet;
        }

        void IInputPort.SetValue(object newValue)
        {
            value = (T)newValue;
            isSet = true;
        }

        public static implicit operator T(InputPort<T> port)
        {
            return port.GetValue();
        }
    }

    /// <summary>
    /// Input that takes an array of values.
    /// </summary>
    public class ArrayInputPort<T> : IInputPort
    {
        private T[] values = new T[0];

        /// <summary>
        /// The connected values.
        /// </summary>
        public T[] GetValue()
        {
            return values;
        }

        void IInputPort.SetValue(object newValue)
        {
            values = (T[])newValue;
        }
    }

    /// <summary>
    /// An input port, given its value by name as the graph does before the node runs.
    /// </summary>
    internal interface IInputPort
    {
        void SetValue(object newValue);
    }
}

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

        /// <summary>
        /// Gives the port its value, as the graph does before the node runs.
        /// </summary>
        public void SetValue(T newValue)
        {
            value = newValue;
            isSet = true;
        }

        void IInputPort.SetValue(object newValue)
        {
            SetValue((T)newValue);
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
        private bool isSet;

        /// <summary>
        /// The connected values.
        /// </summary>
        public T[] GetValue()
        {
            return values;
        }

        /// <summary>
        /// Whether a graph has given the port its values.
        /// </summary>
        public bool IsSet()
        {
            return isSet;
        }

        /// <summary>
        /// Gives the port its values, as the graph does before the node runs.
        /// </summary>
        public void SetValue(params T[] newValues)
        {
            values = newValues;
            isSet = true;
        }

        void IInputPort.SetValue(object newValue)
        {
            SetValue((T[])newValue);
        }
    }

    /// <summary>
    /// An input port whose value is set by name from a graph.
    /// </summary>
    internal interface IInputPort
    {
        void SetValue(object newValue);
    }
}

namespace Acronym
{
    /// <summary>
    /// One persistent listener of a UnityEvent: the method name, its target and its index in the
    /// event.
    /// </summary>
    public class PersistentEvent
    {
        public PersistentEvent(string methodName, UnityEngine.Object target, int eventIndex)
        {
            MethodName = methodName;
            Target = target;
            EventIndex = eventIndex;
        }

        public string MethodName { get; private set; }
        public UnityEngine.Object Target { get; private set; }
        public int EventIndex { get; private set; }
    }
}

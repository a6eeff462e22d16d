using System.Collections.Generic;
using UnityEngine.Events;

namespace Acronym
{
    public static class UnityEventExtensions
    {
        /// <summary>
        /// Lists the persistent listeners of the event in their order.
        /// </summary>
        public static IEnumerable<PersistentEvent> GetPersistentEvents(this UnityEventBase unityEvent)
        {
            for (int i = 0; i < unityEvent.GetPersistentEventCount(); i++)
            {
                yield return new PersistentEvent(unityEvent.GetPersistentMethodName(i), unityEvent.GetPersistentTarget(i), i);
            }
        }
    }
}

using System;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Names the object as an actor that scripts send events to.
    /// </summary>
    public class ScriptActorLink : MonoBehaviour
    {
        [SerializeField]
        private string actorName;

        /// <summary>
        /// Name of the actor; the object's name when none is set.
        /// </summary>
        public string ActorName
        {
            get { return string.IsNullOrEmpty(actorName) ? gameObject.name : actorName; }
        }

        /// <summary>
        /// Receives each event sent to the actor: its name and arguments.
        /// </summary>
        public event Action<string, object[]> EventReceived;

        /// <summary>
        /// Sends an event to the actor's scripts.
        /// </summary>
        public void SendEvent(string eventName, params object[] args)
        {
            EventReceived?.Invoke(eventName, args);
        }
    }
}

/*
 * Temporarily switches off chosen persistent onClick listeners of the sibling Button when it is
 * clicked, and turns each one back on once a monitor built for it reports that its action is
 * complete. Each EventOverride names a listener by the full name of its target's type and its
 * method name, and also names a monitor type and the object handed to the monitor. A click runs
 * Despam, which creates a DespamEvent for each matching listener, and the DespamEvent constructor
 * switches that listener off. Update polls every pending DespamEvent each frame and drops it once
 * it has re-enabled its listener. The monitor type needs a public constructor that takes one
 * argument accepting the monitor target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Acronym
{
    [RequireComponent(typeof(Button))]
    public class ButtonDespammer : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Identifies a persistent listener by the full name of its target's type and by its method
        /// name; equality and hashing use only these two strings.
        /// </summary>
        [Serializable]
        public class EventCapture
        {
            public string TypeName;
            /// <summary>
            /// The default matches the abstract method that UIButtonBase subclasses implement.
            /// </summary>
            public string MethodName = "OnButtonClick";

            public EventCapture(string typeName, string methodName)
            {
                TypeName = typeName;
                MethodName = methodName;
            }

            /// <summary>
            /// Records the full type name, which Despam compares against.
            /// </summary>
            public EventCapture(UnityEngine.Object target, string methodName) : this(target.GetType().FullName, methodName) { }

            public EventCapture(EventCapture capture) : this(capture.TypeName, capture.MethodName) { }

            public string CallbackName
            {
                get { return string.Format("{0}.{1}", TypeName, MethodName); }
            }

            public override string ToString()
            {
                return CallbackName;
            }

            /// <summary>
            /// Delegates to the == operator, so two captures are equal when both names match, even
            /// if one is an EventOverride whose monitor fields differ.
            /// </summary>
            public override bool Equals(object obj)
            {
                return obj as EventCapture != null ? obj as EventCapture == this : false;
            }

            public override int GetHashCode()
            {
                // Captures with equal strings get equal hashes, as Equals requires.
                return TypeName.GetHashCode() ^ MethodName.GetHashCode();
            }

            public static bool operator ==(EventCapture ec1, EventCapture ec2)
            {
                // ReferenceEquals is used for the null checks because ec1 == null would call this
                // operator again and recurse; both null counts as equal, and one null counts as
                // unequal.
                if (object.ReferenceEquals(ec1, null))
                {
                    return object.ReferenceEquals(ec2, null);
                }

                if (object.ReferenceEquals(ec2, null))
                {
                    return false;
                }
                return ec1.TypeName == ec2.TypeName && ec1.MethodName == ec2.MethodName;
            }

            public static bool operator !=(EventCapture ec1, EventCapture ec2)
            {
                return !(ec1 == ec2);
            }
        }

        /// <summary>
        /// Adds to a capture the monitor that decides when the captured listener may run again.
        /// </summary>
        [Serializable]
        public class EventOverride : EventCapture
        {
            public string MonitorTypeName;
            public UnityEngine.Object MonitorTarget;

            public EventOverride(EventCapture capture) : base(capture) { }

            /// <summary>
            /// Stores the full name of the monitor type, which DespamEvent resolves with
            /// Type.GetType.
            /// </summary>
            public EventOverride(EventCapture capture, Type monitorType, UnityEngine.Object monitorTarget) : this(capture)
            {
                MonitorTypeName = monitorType.FullName;
                MonitorTarget = monitorTarget;
            }

            public override string ToString()
            {
                return string.Format("{0} -> {1}({2})", base.ToString(), MonitorTypeName, MonitorTarget != null ? MonitorTarget.name : "Null");
            }
        }

        /// <summary>
        /// Filled in the inspector; each entry may match several listeners or none.
        /// </summary>
        public List<EventOverride> EventOverrides;

        /// <summary>
        /// Pending suspensions, added by Despam and removed by Update once complete.
        /// </summary>
        private readonly List<DespamEvent> despamEvents = new List<DespamEvent>();

        private Button button;

        public void OnPointerClick(PointerEventData eventData)
        {
            Despam();
        }

        void Awake()
        {
            button = GetComponent<Button>();
        }

        void Update()
        {
            // Finished events are gathered first and removed after the loop, because removing from
            // a List while a foreach is enumerating it throws InvalidOperationException.
            List<DespamEvent> removeEvents = new List<DespamEvent>();
            foreach (DespamEvent e in despamEvents)
            {
                e.Update();
                if (e.IsComplete)
                {
                    removeEvents.Add(e);
                }
            }
            removeEvents.ForEach(r => despamEvents.Remove(r));
        }

        private void Despam()
        {
            Button.ButtonClickedEvent onClick = button.onClick;
            foreach (EventOverride eventOverride in EventOverrides)
            {
                // Matching is by the exact runtime type's full name, so a listener whose target is
                // a subclass of the named type does not match; listeners with a null target are
                // skipped.
                foreach (PersistentEvent pe in onClick.GetPersistentEvents().Where(pe => pe.MethodName == eventOverride.MethodName && pe.Target != null && pe.Target.GetType().FullName == eventOverride.TypeName))
                {
                    despamEvents.Add(new DespamEvent(onClick, pe.EventIndex, eventOverride.MonitorTypeName, eventOverride.MonitorTarget));
                }
            }
        }

        /// <summary>
        /// Keeps one listener switched off from construction until its monitor reports completion.
        /// </summary>
        private class DespamEvent
        {
            private readonly Button.ButtonClickedEvent bce;
            private readonly int eventIndex;
            private readonly IActionMonitor monitor;
            private bool isComplete;

            public DespamEvent(Button.ButtonClickedEvent bce, int eventIndex, string monitorTypeName, UnityEngine.Object monitorTarget)
            {
                if (bce == null)
                {
                    throw new ArgumentNullException("bce");
                }
                if (string.IsNullOrEmpty(monitorTypeName))
                {
                    throw new ArgumentException("monitorTypeName is null or empty!");
                }
                if (monitorTarget == null)
                {
                    throw new ArgumentNullException("monitorTarget");
                }
                this.bce = bce;
                this.eventIndex = eventIndex;

                // Type.GetType with a name that lacks an assembly qualifier searches only the
                // calling assembly and mscorlib, so the monitor type must be found there.
                Type monitorType = Type.GetType(monitorTypeName);
                // The first public constructor whose single parameter accepts the target's runtime
                // type is used; if none fits, monitor stays null and the listener comes back on at
                // the next Update.
                foreach (System.Reflection.ConstructorInfo constructor in monitorType.GetConstructors())
                {
                    System.Reflection.ParameterInfo[] args = constructor.GetParameters();
                    if (args.Length == 1 && args[0].ParameterType.IsAssignableFrom(monitorTarget.GetType()))
                    {
                        monitor = (IActionMonitor)constructor.Invoke(new object[] { monitorTarget });
                        break;
                    }
                }

                // Off stops the event from invoking this listener until Update restores it.
                this.bce.SetPersistentListenerState(this.eventIndex, UnityEventCallState.Off);
            }

            public bool IsComplete
            {
                get { return isComplete; }
            }

            public void Update()
            {
                if (!IsComplete)
                {
                    // A missing monitor counts as complete; re-enabling sets RuntimeOnly, whatever
                    // state the listener had before.
                    if (monitor == null || monitor.IsComplete)
                    {
                        isComplete = true;
                        bce.SetPersistentListenerState(eventIndex, UnityEventCallState.RuntimeOnly);
                    }
                }
            }
        }
    }
}

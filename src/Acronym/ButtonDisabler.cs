using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Acronym {
    //Attach to buttons that you want to disable for a bit after pressing
    public class ButtonDisabler : MonoBehaviour, IPointerClickHandler {
        private Button myButton;
        private float reactivateTime;

        public bool forceDisableTime = false;
        //if forceDisableTime is false, the timer is set to the longest time reported
        //by IDisableTime components, but at least MinimumDisableTime

        public float MinimumDisableTime;
        public float disableTime;

        // Use this for initialization
        void Start() {
            myButton = gameObject.GetComponent<Button>();
            if (!forceDisableTime) {  //check if any other components are telling this how long to wait
                // Calculated once in Start, so IDisableTime components added or changed later are
                // not counted.
                disableTime = CalcTime();
            }
        }

        public float CalcTime() {
            float time = MinimumDisableTime;

            MonoBehaviour[] components = gameObject.GetComponents<MonoBehaviour>();
            foreach (MonoBehaviour component in components) {
                if (component is IDisableTime) {
                    var disTime = (component as IDisableTime).GetDisableTime();
                    if (disTime > time) {
                        time = disTime;
                    }
                }
            }
            return time;
        }

        // Update is called once per frame
        void Update() {
            if (myButton != null) {
                // Only the Button component is disabled, not the GameObject, so this Update keeps
                // running to turn it back on.
                if (!myButton.enabled && Time.time > reactivateTime) {
                    myButton.enabled = true;
                }
            }
        }

        //This disables the button once it's pressed
        public void OnPointerClick(PointerEventData eventData) {
            if (myButton == null) {
                return;
            }
            // Presses while disabled do not extend the wait.
            if (myButton.enabled) {
                reactivateTime = Time.time + disableTime;
                myButton.enabled = false;
            }
        }
    }
}

/*
 * Keeps the device from idling by broadcasting message 1 on the CalmCentral channel named
 * PreventSleep every resetIdleFrequency seconds. Awake registers a communicator user under a name
 * built from the GameObject name, Update times the broadcasts, and OnDestroy unregisters the user.
 * Incoming channel messages are ignored.
 */
using UnityEngine;
using CalmCentral;

namespace ObteNex
{
    /// <summary>
    /// This class manages keeping the display on idle by sending a message to the Prevent Sleep plugin.
    /// </summary>
    public class PreventDisplaySleep : MonoBehaviour, IComChannelListener
    {
        private const string PreventSleepChannelName = "PreventSleep";
        private const int   ResetIdleTimerMessage = 1;

        [SerializeField]
        private float       resetIdleFrequency = 10f;

        private ComUser user;
        private ComChannel preventSleepChannel;

        /// <summary>
        /// Starts at 0, so the first broadcast happens once Time.time reaches resetIdleFrequency,
        /// e.g. after 10 s with the default.
        /// </summary>
        private float lastResetTime;

        // Unity Methods ---

        void Awake()
        {
            string name = this.GetCommunicatorName();
            this.user = Communicator.RegisterUser(name, this);
        }

        void OnDestroy()
        {
            if (this.user != null)
            {
                Communicator.UnregisterUser(this.user);
                this.user = null;
            }
        }

        void Update()
        {
            float deltaTime = Time.time - this.lastResetTime;

            if (deltaTime >= this.resetIdleFrequency)
            {
                this.ResetIdleTimer();
                this.lastResetTime = Time.time;
            }
        }


        // Private methods ---

        private void ResetIdleTimer()
        {
            if (this.user == null)
            {
                Debug.LogError("The CalmCentral communication user isn't created properly.", this);
                return;
            }

            if (this.preventSleepChannel == null)
            {
                // The channel is looked up on the first broadcast and cached; if the lookup fails
                // it is tried again on the next interval.
                this.preventSleepChannel = Communicator.FindOrCreateChannel(PreventSleepChannelName);
            }

            if (this.preventSleepChannel != null)
            {
                this.preventSleepChannel.Broadcast(this.user, ResetIdleTimerMessage);
            }
            else
            {
                Debug.LogError("Couldn't find the PreventSleep communication channel.", this);
                return;
            }
        }

        private string GetCommunicatorName()
        {
            // E.g. a GameObject named Root registers as "Root:PreventDisplaySleep".
            return string.Format( "{0}:{1}", this.gameObject.name, "PreventDisplaySleep");
        }

        // IComChannelListener Implementation ---

        void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, int messageID, object[] args)
        {
        }

        void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, string messageName, object[] args)
        {
        }

    }
}

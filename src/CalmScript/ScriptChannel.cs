using System;
using System.Collections.Generic;

namespace CalmScript
{
    /// <summary>
    /// A named channel that carries events between scripts; every subscriber receives each event.
    /// </summary>
    public sealed class ScriptChannel
    {
        private static readonly Dictionary<string, ScriptChannel> channels = new Dictionary<string, ScriptChannel>();

        /// <summary>
        /// Receives each event broadcast: its name and arguments.
        /// </summary>
        public event Action<string, object[]> EventReceived;

        /// <summary>
        /// The channel of that name, created on first use.
        /// </summary>
        public static ScriptChannel FindOrCreate(string name)
        {
            ScriptChannel channel;
            if (!channels.TryGetValue(name, out channel))
            {
                channel = new ScriptChannel();
                channels.Add(name, channel);
            }
            return channel;
        }

        /// <summary>
        /// Sends the event to every subscriber.
        /// </summary>
        public void Broadcast(string eventName, params object[] args)
        {
            EventReceived?.Invoke(eventName, args);
        }
    }
}

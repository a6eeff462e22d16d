namespace BackendAPI
{
    using System;

    /// <summary>
    /// Time in the form the server takes.
    /// </summary>
    public static class TimeHelper
    {
        /// <summary>
        /// Gets the whole seconds since the Unix epoch.
        /// </summary>
        public static uint GetCurrentUnixTime()
        {
            return (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}

namespace BackendAPI.Helpers
{
    using System;

    /// <summary>
    /// Describes what an API call needs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RequestAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets whether the call is made without authentication.
        /// </summary>
        public bool DisallowsAuth { get; set; }

        /// <summary>
        /// Gets or sets whether developer tools list the call.
        /// </summary>
        public bool IsVisibleInDeveloperTools { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the call needs a signed-in account.
        /// </summary>
        public bool RequiresAccountAuth { get; set; }
    }
}

namespace BackendAPI
{
    using System;

    /// <summary>
    /// Authentication results.
    /// </summary>
    public static class Authentication
    {
        /// <summary>
        /// The token a sign-in yields, with which the account's session is made.
        /// </summary>
        [Serializable]
        public struct RefreshToken
        {
            private string token;

            /// <summary>
            /// Gets the token text.
            /// </summary>
            public string Token { get { return token; } }
        }
    }
}

namespace BackendAPI
{
    /// <summary>
    /// A signed-in account's session with the game server. Requests that need an account carry
    /// its token.
    /// </summary>
    public sealed class Session
    {
        /// <summary>
        /// Creates a session for the account token the server issued.
        /// </summary>
        /// <param name="accountToken">The account token; null or empty for no account.</param>
        public Session(string accountToken)
        {
            AccountToken = accountToken;
        }

        /// <summary>
        /// Gets the account token.
        /// </summary>
        public string AccountToken { get; private set; }

        /// <summary>
        /// Gets whether the session belongs to a signed-in account.
        /// </summary>
        public bool HasAccount
        {
            get { return !string.IsNullOrEmpty(AccountToken); }
        }
    }
}

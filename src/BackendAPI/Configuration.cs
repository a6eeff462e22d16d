namespace BackendAPI
{
    using System;

    /// <summary>
    /// Where the game server is.
    /// </summary>
    public static class Configuration
    {
        /// <summary>
        /// The server's endpoints. By default all three are the URL in the setting
        /// BACKEND_API_ENDPOINT.
        /// </summary>
        public static Endpoints APIEndpoints = new Endpoints(Environment.GetEnvironmentVariable("BACKEND_API_ENDPOINT") ?? string.Empty);

        /// <summary>
        /// The authentication, regional and accounts endpoints, each a URL ending in a slash.
        /// </summary>
        public sealed class Endpoints
        {
            /// <summary>
            /// Creates endpoints that all point at one server.
            /// </summary>
            public Endpoints(string url)
            {
                AuthenticationEndpoint = url;
                RegionalEndpoint = url;
                AccountsEndpoint = url;
            }

            /// <summary>
            /// Gets the sign-in endpoint.
            /// </summary>
            public string AuthenticationEndpoint { get; private set; }

            /// <summary>
            /// Gets the endpoint of push, logs and notices.
            /// </summary>
            public string RegionalEndpoint { get; private set; }

            /// <summary>
            /// Gets the endpoint of payment and promo codes.
            /// </summary>
            public string AccountsEndpoint { get; private set; }
        }
    }
}

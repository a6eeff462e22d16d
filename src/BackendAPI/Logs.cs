namespace BackendAPI
{
    using BradaRix;
    using BackendAPI.Helpers;
    using Utils;
    using System;

    /// <summary>
    /// Logs API.
    /// </summary>
    public static class Logs
    {
        /// <summary>
        /// The logs API priority.
        /// </summary>
        const int LogsPriority = 90;

        /// <summary>
        /// Gets the API endpoint.
        /// </summary>
        /// <value>
        /// The API endpoint.
        /// </value>
        static string APIEndpoint
        {
            // Logs share the regional endpoint with push and notices.
            get { return Configuration.APIEndpoints.RegionalEndpoint; }
        }

        /// <summary>
        /// Write logs.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="log">The string to wrote.</param>
        /// <param name="doneAction">The done action.</param>
        /// <param name="userData">The user data.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">
        /// session
        /// log
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The log cannot be empty. - log
        /// </exception>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest WriteLog(Session session, string log, APIRequest.RequestDoneDelegate doneAction = null, object userData = null)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }
            // Only zero length is rejected. A whitespace-only log is still sent.
            if (log.Length == 0)
            {
                throw new ArgumentException("The log cannot be empty.", "log");
            }

            // A failed session check returns this request before priority is set or anything is
            // posted.
            var result = new APIRequest(session, doneAction, userData);
            if (!RequestHelper.CheckAccountSession(result))
            {
                return result;
            }
            result.Priority = LogsPriority;

            JsonObject model = new JsonObject
            {
                { "msg",  MsgType.LOG_WRITE_REQ },
                { "log",  log }
            };
            // Fire-and-forget as far as the result goes: no handler is given, and the reply is not
            // turned into a value.
            result.MakePostRequest<Utils.JsonObject>(APIEndpoint, "log/write", model, null, null);
            return result;
        }
    }
}

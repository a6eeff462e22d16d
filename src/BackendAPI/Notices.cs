namespace BackendAPI
{
    using BradaRix;
    using BackendAPI.Helpers;
    using Utils;
    using System;

    /// <summary>
    /// Notices API.
    /// </summary>
    public static class Notices
    {
        /// <summary>
        /// The notice API priority.
        /// </summary>
        const int NoticePriority = 90;

        /// <summary>
        /// Gets the API endpoint.
        /// </summary>
        /// <value>
        /// The API endpoint.
        /// </value>
        static string APIEndpoint
        {
            // Notices use the regional endpoint.
            get { return Configuration.APIEndpoints.RegionalEndpoint; }
        }

        /// <summary>
        /// 공지사항을 가져옴
        /// </summary>
        [Request(DisallowsAuth = true)]
        public static APIRequest<Notice> GetNotice(APIRequest.RequestDoneDelegate<Notice> doneAction = null, object userData = null)
        {
            // No session is needed, matching DisallowsAuth, so the notice can be fetched before
            // sign-in.
            var result = new APIRequest<Notice>(null, doneAction, userData);
            result.Priority = NoticePriority;

            QueryData parameters = new QueryData();
            parameters.Add("msg", MsgType.NOTICE_MESSAGE_REQ);

            // The reply is mapped directly onto Notice, and the handler always returns true.
            result.MakeGetRequest<Notice>(APIEndpoint, "notice/message", parameters, (req, internalReq, response) =>
            {
                result.SetResponse(response);
                return true;
            });

            return result;
        }

          
        /// <summary>
        /// A notice result.
        /// </summary>
        [Serializable]
        public struct Notice
        {
            /// <summary>
            /// In a default Notice this is null, so Message can be null.
            /// </summary>
            private string message;

            /// <summary>
            /// Gets the content of the notice.
            /// </summary>
            /// <value>
            /// The content.
            /// </value>
            public string Message { get { return message; } }

            internal Notice(string content)
            {
                this.message = content;
            }
        }
    }
}

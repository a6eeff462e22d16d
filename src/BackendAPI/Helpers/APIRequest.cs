namespace BackendAPI.Helpers
{
    using System;
    using System.IO;
    using System.Text;
    using System.Text.Json;
    using BradaRix;
    using Utils;

    /// <summary>
    /// A call to the game server. It sends one web request, parses the reply and ends with either
    /// an error or, for APIRequest&lt;T&gt;, a result; the done action then runs on the main thread
    /// through Callbacks.
    /// </summary>
    public class APIRequest
    {
        /// <summary>
        /// Called when a request without a typed result is done.
        /// </summary>
        public delegate void RequestDoneDelegate(APIRequest request);

        /// <summary>
        /// Called when a request with a result is done.
        /// </summary>
        public delegate void RequestDoneDelegate<T>(APIRequest<T> request);

        /// <summary>
        /// Handles a parsed reply; false marks the reply invalid.
        /// </summary>
        public delegate bool ResponseHandler<TResponse>(APIRequest request, IWebRequest internalRequest, TResponse response);

        private readonly RequestDoneDelegate doneAction;

        /// <summary>
        /// Creates a request made with the session, keeping the caller's data.
        /// </summary>
        public APIRequest(Session session, RequestDoneDelegate doneAction, object userData)
        {
            Session = session;
            UserData = userData;
            this.doneAction = doneAction;
        }

        /// <summary>
        /// Gets the session the request is made with, or null.
        /// </summary>
        public Session Session { get; private set; }

        /// <summary>
        /// Gets the caller's data.
        /// </summary>
        public object UserData { get; private set; }

        /// <summary>
        /// Gets or sets the priority the caller gives; requests are sent at once, in the order made.
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// Gets whether the request has ended.
        /// </summary>
        public bool IsDone { get; private set; }

        /// <summary>
        /// Gets the error the request ended with (an ErrCode name, a WebExceptionStatus name or
        /// the API's own code), or null.
        /// </summary>
        public string Error { get; private set; }

        /// <summary>
        /// Gets whether the request ended with an error.
        /// </summary>
        public bool HasError
        {
            get { return Error != null; }
        }

        /// <summary>
        /// POSTs the body as JSON to endpoint + path and hands the parsed reply to the handler.
        /// </summary>
        public void MakePostRequest<TResponse>(string endpoint, string path, JsonObject body, WebHeaderCollection headers, ResponseHandler<TResponse> handler)
        {
            Send("POST", endpoint + path, Encoding.UTF8.GetBytes(Json.Serialize(body)), headers, handler);
        }

        /// <summary>
        /// GETs endpoint + path with the query and hands the parsed reply to the handler.
        /// </summary>
        public void MakeGetRequest<TResponse>(string endpoint, string path, QueryData query, ResponseHandler<TResponse> handler)
        {
            string url = endpoint + path;
            if (query != null)
            {
                url += "?" + query;
            }
            Send("GET", url, null, null, handler);
        }

        /// <summary>
        /// Ends the request with the error.
        /// </summary>
        public void SetError(string error)
        {
            Error = error;
            Finish();
        }

        /// <summary>
        /// Ends the request with an invalid-reply error.
        /// </summary>
        public void SetInvalidResponse()
        {
            SetError("INVALID_RESPONSE");
        }

        /// <summary>
        /// Ends the request and queues its done action for the main thread.
        /// </summary>
        protected void Finish()
        {
            if (IsDone)
            {
                return;
            }
            IsDone = true;
            Callbacks.Enqueue(InvokeDone);
        }

        /// <summary>
        /// Calls the done action.
        /// </summary>
        protected virtual void InvokeDone()
        {
            if (doneAction != null)
            {
                doneAction(this);
            }
        }

        private void Send<TResponse>(string method, string url, byte[] body, WebHeaderCollection headers, ResponseHandler<TResponse> handler)
        {
            IWebRequest webRequest = WebRequest.Create(method, url, body == null ? null : new MemoryStream(body), new MemoryStream());
            if (body != null)
            {
                webRequest.SetRequestHeader("Content-Type", "application/json");
            }
            if (Session != null && Session.HasAccount)
            {
                webRequest.SetRequestHeader("Authorization", "Bearer " + Session.AccountToken);
            }
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    webRequest.SetRequestHeader(header.Key, header.Value);
                }
            }
            webRequest.Completed += done => OnReply(done, handler);
            webRequest.Send();
        }

        /// <summary>
        /// A failed transfer ends with its WebExceptionStatus, an HTTP error status or a non-zero
        /// errCode with the ErrCode of that number; otherwise the reply is parsed and handled.
        /// </summary>
        private void OnReply<TResponse>(IWebRequest webRequest, ResponseHandler<TResponse> handler)
        {
            if (webRequest.Exception != null)
            {
                SetError(webRequest.Exception.Status.ToString());
                return;
            }
            string text = Encoding.UTF8.GetString(((MemoryStream)webRequest.ResponseStream).ToArray());
            JsonObject reply;
            long errCode = 0;
            if (Json.TryDeserialize(text, out reply) && reply != null)
            {
                reply.TryGet("errCode", out errCode);
            }
            if (webRequest.StatusCode >= 400 || errCode != 0)
            {
                SetError(((ErrCode)(errCode != 0 ? errCode : webRequest.StatusCode)).ToString());
                return;
            }
            TResponse response;
            if (reply == null || !Json.TryDeserialize(text, out response))
            {
                SetInvalidResponse();
                return;
            }
            if (handler != null && !handler(this, webRequest, response))
            {
                SetInvalidResponse();
                return;
            }
            Finish();
        }
    }

    /// <summary>
    /// A call to the game server that ends with a result.
    /// </summary>
    public class APIRequest<T> : APIRequest
    {
        private readonly RequestDoneDelegate<T> typedDoneAction;

        /// <summary>
        /// Creates a request made with the session.
        /// </summary>
        public APIRequest(Session session, RequestDoneDelegate<T> doneAction, object userData)
            : base(session, null, userData)
        {
            typedDoneAction = doneAction;
        }

        /// <summary>
        /// Gets the result, once set.
        /// </summary>
        public T Result { get; private set; }

        /// <summary>
        /// Sets the result of the request.
        /// </summary>
        public void SetResponse(T response)
        {
            Result = response;
        }

        /// <inheritdoc />
        protected override void InvokeDone()
        {
            if (typedDoneAction != null)
            {
                typedDoneAction(this);
            }
        }
    }
}

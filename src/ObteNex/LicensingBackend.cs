/*
 * Sends one license registration request at a time to a configured HTTP endpoint and reports the
 * outcome through OnFinished. SendLicenseRegisterRequest serializes the key and device id to JSON
 * and starts a POST. Update polls the request every frame; once it is done, Update passes either
 * the transport error or the parsed acknowledgement to a handler that raises OnFinished. The
 * licensingRequest field doubles as the busy flag: it is set on send and cleared only after the
 * finished request has been handled.
 */
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace ObteNex
{
    /// <summary>
    /// Registering license through the licensing backend
    /// </summary>
    public class LicensingBackend : MonoBehaviour
    {
        public delegate void LicensingRequestFinished(bool successful, string message);

        [SerializeField]
        private string licensingEndpoint = "https://licensing.example/prod";

        private UnityWebRequest licensingRequest = null;
        private LegacyObtenexRegisterReq registrationRequest = new LegacyObtenexRegisterReq();

        /// <summary>
        /// Executed when licensing request is finished.
        /// Param 1: Licensing was successful.
        /// </summary>
        public event LicensingRequestFinished OnFinished
        {
            add { onFinished += value; }
            remove { onFinished -= value; }
        }

        /// <summary>
        /// An empty delegate, so invoking it needs no null check.
        /// </summary>
        private LicensingRequestFinished onFinished = delegate { };

        /// <summary>
        /// Send request of registering license
        /// </summary>
        /// <param name="licenseKey">License key to register.</param>
        /// <param name="deviceId">Id of this device.</param>
        public void SendLicenseRegisterRequest(string licenseKey, string deviceId)
        {
            // A second call while a request is pending is rejected rather than queued, and it
            // raises no OnFinished.
            if (licensingRequest != null)
            {
                Debug.LogError("License registration request already in progress.");
                return;
            }

            // prepare request
            registrationRequest.licenseKey = licenseKey;
            registrationRequest.deviceId = deviceId;

            // JsonUtility writes the public fields of the shared request object, which is reused
            // for every call.
            string jsonRequest = JsonUtility.ToJson(registrationRequest);
            byte[] dataBytes = Encoding.UTF8.GetBytes(jsonRequest);

            var uploadHandler = new UploadHandlerRaw(dataBytes);
            uploadHandler.contentType = "application/json";

            // make request
            licensingRequest = UnityWebRequest.Post(licensingEndpoint, string.Empty);
            // Replacing the form upload handler with the raw body makes the POST carry the JSON
            // with an application/json content type.
            licensingRequest.uploadHandler = uploadHandler;
            licensingRequest.SendWebRequest();
        }

        /// <summary>
        /// Web request error
        /// </summary>
        private void OnRequestError(bool networkError, bool httpError, string errorMessage)
        {
            Debug.LogErrorFormat("Licensing error: {0}", errorMessage);
            // An empty message makes listeners fall back to their generic failure text.
            onFinished(false, string.Empty);
        }

        /// <summary>
        /// Web request is finished.
        /// </summary>
        private void OnRequestFinished(LegacyObtenexRegisterAck response)
        {
            // Success means the server reported no error code; every other code counts as a
            // failure.
            bool successful = response.errCode == ErrCode.NONE;

            // convert response error code to the message
            string message = string.Empty;
            if (!successful)
            {
                Debug.LogErrorFormat("Unsucessful license request: {0} {1}", response.msgType, response.errCode);
                // Only these two codes map to message keys; any other failure keeps an empty
                // message.
                if (response.errCode == ErrCode.LEGACY_OBTENEX_TOO_MANY_DEVICES)
                {
                    message = "LICENSE_EXHAUSTED";
                }
                else if (response.errCode == ErrCode.SYS_MASTER_DATA_INFO_NOT_FOUND)
                {
                    message = "INVALID_LICENSE";
                }
            }

            onFinished(successful, message);
        }

        private void Update()
        {
            // process the request if there is any and finished
            if (licensingRequest != null && licensingRequest.isDone)
            {
                // Network and HTTP errors skip parsing, so the body is only read when the
                // transport succeeded.
                if (licensingRequest.isNetworkError || licensingRequest.isHttpError)
                {
                    OnRequestError(licensingRequest.isNetworkError, licensingRequest.isHttpError, licensingRequest.error);
                }
                else
                {
                    string jsonResponse = Encoding.UTF8.GetString(licensingRequest.downloadHandler.data);
                    LegacyObtenexRegisterAck response = JsonUtility.FromJson<LegacyObtenexRegisterAck>(jsonResponse);
                    OnRequestFinished(response);
                }

                // Cleared after the handlers run so that the next registration can be sent.
                licensingRequest = null;
            }
        }
    }
}

// Stand-in of the licence server that registers licence keys to devices: on loopback, it answers
// LicensingBackend's POST of {licenseKey, deviceId, msgType} with the register acknowledgement
// {msgType: LEGACY_OBTENEX_REGISTER_ACK, errCode}. It knows no licence key, so it ALWAYS refuses:
// errCode SYS_MASTER_DATA_INFO_NOT_FOUND (no such key), or the refusal a test picks (e.g.
// LEGACY_OBTENEX_TOO_MANY_DEVICES); it never answers errCode NONE.
using System;

namespace Server
{
    public sealed class LicenceServer : IDisposable
    {
        /// <summary>MsgType.LEGACY_OBTENEX_REGISTER_ACK.</summary>
        public const int RegisterAck = 2602;
        /// <summary>ErrCode.SYS_MASTER_DATA_INFO_NOT_FOUND: the key is not known.</summary>
        public const int KeyNotFound = 1004;
        /// <summary>ErrCode.LEGACY_OBTENEX_TOO_MANY_DEVICES: the key is used up.</summary>
        public const int TooManyDevices = 1501;

        /// <summary>The listener.</summary>
        public readonly LoopbackServer Http;

        private int refusal = KeyNotFound;

        /// <summary>The error code of every answer; any but NONE (0).</summary>
        public int Refusal
        {
            get { return refusal; }
            set { if (value == 0) { throw new ArgumentException("The licence server always refuses."); } refusal = value; }
        }

        /// <summary>The URL LicensingBackend.licensingEndpoint points at.</summary>
        public string Endpoint { get { return Http.BaseUrl + "prod"; } }

        /// <summary>Starts at the port in the setting LICENCE_SERVER_PORT (a free one when unset).</summary>
        public LicenceServer() : this(LoopbackServer.PortFromSetting("LICENCE_SERVER_PORT")) { }

        public LicenceServer(int port)
        {
            Http = new LoopbackServer(port);
            Http.Map("POST", "prod", r => Reply.Json("{\"earnedStar\":0,\"spentStar\":0,\"msgType\":" + RegisterAck + ",\"errCode\":" + refusal + "}"));
        }

        public void Dispose() { Http.Dispose(); }
    }
}

using UnityEngine;
using UnityEngine.Networking;


using System;

using Versioning;

namespace ObteNex
{
    /// <summary>
    /// Legacy register request which registers a license key for a device
    /// </summary>
    [Serializable]
    public class LegacyObtenexRegisterReq
    {
        public string licenseKey;
        public string deviceId;
        /// <summary>
        /// Set by default so JsonUtility writes the message type into every request.
        /// </summary>
        public MsgType msgType = MsgType.LEGACY_OBTENEX_REGISTER_REQ;
    }

    /// <summary>
    /// Response type for legacy register request.
    /// </summary>
    [Serializable]
    public class LegacyObtenexRegisterAck
    {
        public int earnedStar = 0;
        public int spentStar = 0;
        public MsgType msgType = MsgType.LEGACY_OBTENEX_REGISTER_ACK;
        /// <summary>
        /// Defaults to UNKNOWN, so a response without errCode reads as a failure.
        /// </summary>
        public ErrCode errCode = ErrCode.UNKNOWN;
    }
}

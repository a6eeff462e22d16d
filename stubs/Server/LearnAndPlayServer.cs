// Stand-in of the Learn&Play account server: on loopback, one endpoint takes LearnAndPlayBackend's
// JSON posts by msgType: a login (1201 Apple, 1203 Google, with accId) answers errCode 0 and a new
// session; an account-info request (1205, with that session) answers the account, whose
// subscription has expired (subsExpTm in the past, subsRemainSec 0): no live subscription. An
// unknown session or msgType answers an error code.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Server
{
    public sealed class LearnAndPlayServer : IDisposable
    {
        /// <summary>The expiry date every account reports: long past.</summary>
        public const string ExpiredDate = "2020-01-31 00:00:00";

        /// <summary>The listener.</summary>
        public readonly LoopbackServer Http;

        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();

        /// <summary>The URL LearnAndPlayBackend.learnAndPlayServerEndpoint points at.</summary>
        public string Endpoint { get { return Http.BaseUrl; } }

        /// <summary>Starts at the port in the setting LEARN_AND_PLAY_SERVER_PORT (a free one when unset).</summary>
        public LearnAndPlayServer() : this(LoopbackServer.PortFromSetting("LEARN_AND_PLAY_SERVER_PORT")) { }

        public LearnAndPlayServer(int port)
        {
            Http = new LoopbackServer(port);
            Http.Map("POST", "", Answer);
        }

        private Reply Answer(ReceivedRequest request)
        {
            int msgType = int.Parse("0" + Field(request.BodyText, "msgType", "(\\d+)"));
            if (msgType == 1201 || msgType == 1203)
            {
                string accId = Field(request.BodyText, "accId", "\"([^\"]*)\"");
                string session = Guid.NewGuid().ToString("N");
                lock (sessions) { sessions[session] = accId; }
                return Reply.Json("{\"msgType\":" + (msgType + 1) + ",\"errCode\":0,\"email\":\"" + accId + "@example.invalid\",\"session\":\"" + session + "\"}");
            }
            if (msgType == 1205)
            {
                string accId;
                lock (sessions) { sessions.TryGetValue(Field(request.BodyText, "session", "\"([^\"]*)\"") ?? string.Empty, out accId); }
                if (accId == null) { return Reply.Json("{\"msgType\":1206,\"errCode\":1202}"); }
                return Reply.Json("{\"msgType\":1206,\"errCode\":0,\"subsRemainSec\":0,\"subsRemainSecBooks\":0,\"subsRemainSecSongs\":0,\"subsRemainSecRhyme\":0,"
                    + "\"account\":{\"accId\":\"" + accId + "\",\"email\":\"" + accId + "@example.invalid\",\"currProf\":\"" + accId + "\",\"subsExpTm\":\"" + ExpiredDate
                    + "\",\"earnedStar\":0,\"spentStar\":0,\"createTm\":\"2019-01-31 00:00:00\",\"sysLang\":0,\"useCellular\":0}}");
            }
            return Reply.Json("{\"msgType\":" + msgType + ",\"errCode\":1002}");
        }

        private static string Field(string json, string name, string valuePattern)
        {
            Match m = Regex.Match(json, "\"" + name + "\"\\s*:\\s*" + valuePattern);
            return m.Success ? m.Groups[1].Value : null;
        }

        public void Dispose() { Http.Dispose(); }
    }
}

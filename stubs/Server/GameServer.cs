// Stand-in of the game's server (a game's server is not rebuilt): on loopback, it answers each path
// of the backend API with the reply shape its caller parses, as {"msg": ACK, "errCode": 0, ...}.
// Billing answers unpaid: a payment can be started but never finished, the payment list holds no
// subscription or course, and no promo code is known, so nothing is ever granted.
using System;

namespace Server
{
    public sealed class GameServer : IDisposable
    {
        /// <summary>The listener; its BaseUrl is what BACKEND_API_ENDPOINT points at.</summary>
        public readonly LoopbackServer Http;

        private long nextPaymentId = 1;

        /// <summary>Starts at the port in the setting GAME_SERVER_PORT (a free one when unset).</summary>
        public GameServer() : this(LoopbackServer.PortFromSetting("GAME_SERVER_PORT")) { }

        public GameServer(int port)
        {
            Http = new LoopbackServer(port);
            Http.Map("POST", "kakao/user/access_token_info", r => Ack(1402, "\"token\":\"" + Guid.NewGuid().ToString("N") + "\""));
            Http.Map("POST", "kakao/user/unlink", r => Ack(1412));
            Http.Map("GET", "kakao/push/register", r => Ack(1404));
            Http.Map("POST", "kakao/push/register", r => Ack(1408, "\"pushTokenExpireDay\":30"));
            Http.Map("GET", "kakao/push/deregister", r => Ack(1406));
            Http.Map("POST", "kakao/push/deregister", r => Ack(1410));
            Http.Map("POST", "log/write", r => Ack(2002));
            Http.Map("GET", "notice/message", r => Ack(2502, "\"message\":\"No notice.\""));
            Http.Map("POST", "payment/start", r => Ack(2302, "\"paymentId\":" + nextPaymentId++));
            Http.Map("POST", "payment/finish", r => Error(403));
            Http.Map("GET", "payment/list", r => Ack(2306, "\"subscriptionType\":0,\"subscriptionPeriodType\":0,\"courseMid\":0,\"purchasedCourses\":{}"));
            Http.Map("POST", "promocodes/activate", r => Error(404));
        }

        private static Reply Ack(int msg, string fields = null)
        {
            return Reply.Json("{\"msg\":" + msg + ",\"errCode\":0" + (fields == null ? "" : "," + fields) + "}");
        }

        private static Reply Error(int status)
        {
            return Reply.Json("{\"errCode\":" + status + "}", status);
        }

        public void Dispose() { Http.Dispose(); }
    }
}

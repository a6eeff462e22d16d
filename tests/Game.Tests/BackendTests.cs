/*
 * Drives the backend request helpers against a GameServer that each test creates, and checks both
 * ends of every call. One end is the request object handed to the completion callback, with its
 * Result, Error, HasError and UserData. The other is the HTTP request the server recorded, with
 * its method, path, query, body and headers. The constructor points Configuration.APIEndpoints at
 * that server and spawns the callbacks invoker before any call is made. Await then starts a call
 * and runs engine frames until its callback fires. Several cases check that bad input or a missing
 * account ends a call before anything is sent, by checking that the server's request list is still
 * empty or unchanged.
 */
using System;
using System.Linq;
using BackendAPI;
using BackendAPI.Helpers;
using Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit builds a new instance for every test and disposes it afterwards, so each test gets its
    /// own server with an empty request list. That is what lets Assert.Empty on
    /// server.Http.Requests mean that this test sent nothing.
    /// </summary>
    public class BackendTests : EngineTest
    {
        private readonly GameServer server = new GameServer(0);
        /// <summary>
        /// The session's token reaches the server as the bearer value of the Authorization header,
        /// as the unlink check shows; a Session built with null is what the last test uses to have
        /// no account.
        /// </summary>
        private readonly Session session = new Session("account-token");

        public BackendTests()
        {
            // The endpoints are static, so they are set again for every test instance; this also
            // replaces the refusing address that the last test assigns.
            Configuration.APIEndpoints = new Configuration.Endpoints(server.Http.BaseUrl);
            EngineHost.RunRuntimeInitializeMethods(typeof(APIRequest).Assembly);
            // Spawned before any call, so the callback path that Await relies on exists when the
            // first request completes.
            Spawn<BackendCallbacksInvoker>("BackendCallbacksInvoker");
        }

        public override void Dispose()
        {
            server.Dispose();
            base.Dispose();
        }

        /// <summary>Runs frames until the done action has run through Callbacks.</summary>
        private static T Await<T>(Func<Action<T>, APIRequest> call) where T : APIRequest
        {
            // The test's lambda forwards its own callback into this action, so the finished
            // request comes back here. RunUntil allows at most 600 frames, and the Assert fails
            // the test instead of returning null if the callback never runs. Failed calls still
            // call back with Error set, as the error cases below show.
            T done = null;
            call(r => done = r);
            Assert.True(EngineHost.RunUntil(() => done != null, 600));
            return done;
        }

        /// <summary>
        /// This is the newest request the server recorded. Enumerable.Last throws
        /// InvalidOperationException if nothing was sent, so it is read only after a call that
        /// reaches the server.
        /// </summary>
        private ReceivedRequest Last { get { return server.Http.Requests.Last(); } }

        [Fact]
        public void SignInWithAKakaoTokenAndUnlink()
        {
            // Empty strings are accepted for the two trailing text arguments, and the Result
            // carries a token of 32 characters.
            APIRequest<Authentication.RefreshToken> signIn = Await<APIRequest<Authentication.RefreshToken>>(d => KakaoAuth.Authenticate("kakao", "device-1", "", "", r => d(r)));
            Assert.False(signIn.HasError);
            Assert.Equal(32, signIn.Result.Token.Length);
            Assert.Equal("POST /kakao/user/access_token_info", Last.Method + " " + Last.Path);
            Assert.Contains("\"msg\":1401", Last.BodyText);
            Assert.Contains("\"deviceName\":\"" + Environment.MachineName + "\"", Last.BodyText);

            // The overload with a string array adds that array to the body as adminRights.
            APIRequest<Authentication.RefreshToken> admin = Await<APIRequest<Authentication.RefreshToken>>(d => KakaoAuth.Authenticate("kakao", "device-1", "n", "m", new[] { "notices" }, r => d(r)));
            Assert.False(admin.HasError);
            Assert.Contains("\"adminRights\":[\"notices\"]", Last.BodyText);

            // Unlink sends only its message number as the body.
            APIRequest unlink = Await<APIRequest>(d => KakaoAuth.KakaoUnlink(session, r => d(r)));
            Assert.False(unlink.HasError);
            Assert.Equal("{\"msg\":1411}", Last.BodyText);
            Assert.Equal("Bearer account-token", Last.Headers["Authorization"]);

            // Argument checks throw synchronously, before any request, so the count taken here
            // must not change. Assert.Throws matches the exact type, so null must give
            // ArgumentNullException and an empty string must give plain ArgumentException.
            int sent = server.Http.Requests.Count;
            Assert.Throws<ArgumentNullException>(() => KakaoAuth.Authenticate(null, "device-1", "", ""));
            Assert.Throws<ArgumentException>(() => KakaoAuth.Authenticate("", "device-1", "", ""));
            Assert.Equal(sent, server.Http.Requests.Count);
        }

        [Fact]
        public void RegisterAndDeregisterPush()
        {
            // Register goes out as a GET with its message number in the query. Deregister adds
            // deviceId and pushType to the query, in that order.
            Assert.False(Await<APIRequest>(d => KakaoPush.KakaoPushRegister(session, r => d(r))).HasError);
            Assert.Equal("GET /kakao/push/register msg=1403", Last.Method + " " + Last.Path + " " + Last.Query);
            Assert.False(Await<APIRequest>(d => KakaoPush.KakaoPushDeregister(session, "device-1", "fcm", r => d(r))).HasError);
            Assert.Equal("msg=1405&deviceId=device-1&pushType=fcm", Last.Query);

            // The variants ending in ServerUpdate send their fields in the body instead, and the
            // register reply carries an expiry of 30 days.
            var register = Await<APIRequest<KakaoPush.KakaoPushRegisterResult>>(d => KakaoPush.KakaoPushRegisterAndKakaoServerUpdate(session, "device-1", "fcm", "token", r => d(r)));
            Assert.Equal(30, register.Result.PushTokenExpireDay);
            Assert.Contains("\"pushToken\":\"token\"", Last.BodyText);
            Assert.False(Await<APIRequest>(d => KakaoPush.KakaoPushDeregisterAndKakaoServerUpdate(session, "device-1", "fcm", r => d(r))).HasError);
            Assert.Contains("\"msg\":1409", Last.BodyText);
        }

        [Fact]
        public void WriteALogAndReadTheNotice()
        {
            // The last argument comes back unchanged as UserData, and the body holds only the
            // message number and the log text.
            APIRequest log = Await<APIRequest>(d => Logs.WriteLog(session, "started", r => d(r), "caller data"));
            Assert.False(log.HasError);
            Assert.Equal("caller data", log.UserData);
            Assert.Equal("{\"msg\":2001,\"log\":\"started\"}", Last.BodyText);

            var notice = Await<APIRequest<Notices.Notice>>(d => Notices.GetNotice(r => d(r)));
            Assert.Equal("No notice.", notice.Result.Message);

            // Each message kind has its own number, so an ack never reads as its request or another kind.
            Assert.Equal(Enum.GetNames(typeof(MsgType)).Length, Enum.GetValues(typeof(MsgType)).Cast<int>().Distinct().Count());
        }

        [Fact]
        public void PaymentStartsButTheUnpaidStandInGrantsNothing()
        {
            // The enum arguments are sent as numbers after msg, in the order osType,
            // paymentService, subscriptionType. The reply's ID of 1 is what the finish call refers
            // to.
            var start = Await<APIRequest<Payment.PaymentInfo>>(d => Payment.StartPayment(session, OsType.Android, PaymentServiceType.GooglePlay, SubscriptionType.Standard, 1, r => d(r)));
            Assert.Equal(1, start.Result.ID);
            Assert.Contains("\"msg\":2301,\"osType\":2,\"paymentService\":2,\"subscriptionType\":1", Last.BodyText);

            // The refused finish shows up as the Error string HTTP_FORBIDDEN, not as an exception.
            var finish = Await<APIRequest<Payment.PaymentResult>>(d => Payment.FinishPayment(session, start.Result.ID, "order", "receipt", r => d(r)));
            Assert.Equal("HTTP_FORBIDDEN", finish.Error);

            // Listing still succeeds afterwards and shows no subscription and no courses, so
            // nothing was granted.
            var list = Await<APIRequest<Payment.PaymentResult>>(d => Payment.ListPayment(session, r => d(r)));
            Assert.False(list.HasError);
            Assert.Equal(SubscriptionType.None, list.Result.SubscriptionType);
            Assert.Empty(list.Result.PurchasedCourses);
        }

        [Fact]
        public void PromoCodeFormatIsCheckedBeforeAnythingIsSent()
        {
            // The rejected format ends through the same callback with INVALID_PROMOCODE_FORMAT,
            // and the server's list stays empty.
            var bad = Await<APIRequest<PromoCode.PromoCodeActivationResult>>(d => PromoCode.ActivatePromoCode(session, "SHORT", r => d(r)));
            Assert.Equal("INVALID_PROMOCODE_FORMAT", bad.Error);
            Assert.Empty(server.Http.Requests);

            // A code that passes the format check reaches the server, and an unknown one comes
            // back as HTTP_NOT_FOUND.
            var unknown = Await<APIRequest<PromoCode.PromoCodeActivationResult>>(d => PromoCode.ActivatePromoCode(session, "ABCDE1234", r => d(r)));
            Assert.Equal("HTTP_NOT_FOUND", unknown.Error);
            Assert.Equal("{\"msg\":2401,\"promoCode\":\"ABCDE1234\"}", Last.BodyText);
        }

        [Fact]
        public void CallsThatNeedAnAccountEndWithoutOne()
        {
            // A null-token session ends with NO_ACCOUNT_SESSION and sends nothing.
            var logged = Await<APIRequest>(d => Logs.WriteLog(new Session(null), "x", r => d(r)));
            Assert.Equal("NO_ACCOUNT_SESSION", logged.Error);
            Assert.Empty(server.Http.Requests);

            // A call that needs no account still goes to the network; when the connection fails,
            // the failure arrives as the Error string ConnectFailure.
            Configuration.APIEndpoints = new Configuration.Endpoints("http://127.0.0.1:1/");
            var refused = Await<APIRequest<Notices.Notice>>(d => Notices.GetNotice(r => d(r)));
            Assert.Equal("ConnectFailure", refused.Error);
        }
    }
}

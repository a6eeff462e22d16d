// Stand-in for Unity's user authorization (the platform's permission prompt for the microphone):
// the host sets whether a permission is already granted and what the user answers when
// asked; RequestUserAuthorization completes with that answer. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum UserAuthorization
    {
        Microphone = 2
    }

    public static partial class Application
    {
        private static readonly HashSet<UserAuthorization> granted = new HashSet<UserAuthorization>();
        private static readonly Dictionary<UserAuthorization, bool> answers = new Dictionary<UserAuthorization, bool>();

        /// <summary>Host call: whether the permission is granted now.</summary>
        public static void SetUserAuthorization(UserAuthorization mode, bool isGranted)
        {
            if (isGranted) { granted.Add(mode); } else { granted.Remove(mode); }
        }

        /// <summary>Host call: what the user answers when the game asks for the permission (yes unless set).</summary>
        public static void SetUserAuthorizationAnswer(UserAuthorization mode, bool allow) { answers[mode] = allow; }

        public static bool HasUserAuthorization(UserAuthorization mode) { return granted.Contains(mode); }

        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            bool allow;
            if (!answers.TryGetValue(mode, out allow)) { allow = true; }
            SetUserAuthorization(mode, allow);
            return new AuthorizationRequest();
        }

        private sealed class AuthorizationRequest : AsyncOperation
        {
            public AuthorizationRequest() : base(true) { }

            protected internal override void Tick() { Complete(); }
        }
    }
}

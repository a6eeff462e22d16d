// Stand-in for Unity Cloud crash reporting (UnityEngine.CrashLog): no report is ever sent; each
// Init call is kept in InitCalls (and logged) so a test or the example can see that reporting
// started and with which build version. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.CrashLog
{
    public static partial class CrashReporting
    {
        /// <summary>An Init call as the service received it.</summary>
        public sealed class InitCall
        {
            public string ProjectId;
            public string Version;
        }

        /// <summary>Every Init call, oldest first.</summary>
        public static readonly List<InitCall> InitCalls = new List<InitCall>();

        public static void Init(string cloudProjectId, string appVersion, string userId)
        {
            InitCalls.Add(new InitCall { ProjectId = cloudProjectId, Version = appVersion });
            Debug.Log("CrashReporting.Init: " + cloudProjectId + " " + appVersion);
        }
    }
}

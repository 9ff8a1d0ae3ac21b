// Stand-in for the engine's analytics service (UnityEngine.Analytics): events are kept in a list
// that the host can read, and sent nowhere.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class AnalyticsEvent
    {
        /// <summary>Host side: the names of the events recorded, in order.</summary>
        public static readonly List<string> Sent = new List<string>();

        public static void AdComplete(bool rewarded) => Sent.Add("AdComplete");
        public static void AdSkip(bool rewarded) => Sent.Add("AdSkip");
    }
}

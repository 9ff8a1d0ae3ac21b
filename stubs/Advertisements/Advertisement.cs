// Stand-in for the engine's ad service (UnityEngine.Advertisements). No ads are shown here: the
// host says whether an ad is ready (Ready, false by default) and how the viewer ends it (Outcome,
// finished unless told otherwise); Show reports that outcome through the callback.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>Host side: whether an ad is ready to be shown.</summary>
        public static bool Ready;
        /// <summary>Host side: how the viewer ends the next ad.</summary>
        public static ShowResult Outcome = ShowResult.Finished;

        public static bool IsReady(string placementId) => Ready;

        public static void Show(string placementId, ShowOptions showOptions) => showOptions?.resultCallback?.Invoke(Outcome);
    }
}

// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad network is reachable here, so no ad is
// ever ready; only a test's own call to MakeReadyForTest makes one ready and picks its ShowResult.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private static ShowResult? readyResult;

        public static bool isShowing { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
        }

        public static bool IsReady()
        {
            return readyResult.HasValue;
        }

        // Shows the ready ad, which is then spent, and hands its result on; with none ready it fails.
        public static void Show(ShowOptions showOptions)
        {
            ShowResult result = readyResult ?? ShowResult.Failed;
            readyResult = null;
            isShowing = true;
            showOptions.resultCallback?.Invoke(result);
            isShowing = false;
        }

        // For tests only.
        public static void MakeReadyForTest(ShowResult result)
        {
            readyResult = result;
        }
    }
}

// Stand-in for Unity Ads (UnityEngine.Advertisements), not the real service: an ad is always ready, a
// shown ad is printed, and a rewarded ad reports that it was watched to the end.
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
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string zoneId = null)
        {
            return true;
        }

        public static void Show()
        {
            Console.WriteLine("Ad shown");
        }

        public static void Show(string zoneId, ShowOptions options)
        {
            Console.WriteLine("Ad shown: " + zoneId);
            options.resultCallback(ShowResult.Finished);
        }
    }
}

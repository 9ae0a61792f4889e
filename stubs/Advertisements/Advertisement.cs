// Stand-in for Unity Ads (UnityEngine.Advertisements): supported, but never has an ad ready.
using System;

namespace UnityEngine.Advertisements {
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public bool pause;
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement {
        public static bool isSupported { get { return true; } }
        public static bool allowPrecache;
        public static void Initialize(string appId, bool testMode = false) { }
        /// <summary>
        /// Never ready in this stub, and Show only reports Failed. In Unity Ads a loaded ad gives
        /// true and is shown.
        /// </summary>
        public static bool isReady(string zoneId = null) { return false; }
        public static void Show(string zoneId = null, ShowOptions options = null) {
            if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Failed);
        }
    }
}

// Stand-in for the Chartboost SDK (ChartboostSDK): rewarded videos cache only on a LAN-reachable
// network; showing a cached one raises display, complete and dismiss in that order.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK {
    public class CBLocation {
        public static readonly CBLocation Default = new CBLocation("Default");
        readonly string name;
        public CBLocation(string name) { this.name = name; }
        public override string ToString() { return name; }
    }

    public static class Chartboost {
        // Plain fields (not events) so a test can clear handlers of a destroyed RewardVideos.
        public static Action<CBLocation> didDisplayRewardedVideo, didDismissRewardedVideo;
        public static Action<CBLocation, int> didCompleteRewardedVideo;
        static readonly HashSet<CBLocation> cached = new HashSet<CBLocation>();

        public static bool hasRewardedVideo(CBLocation location) { return cached.Contains(location); }

        public static void cacheRewardedVideo(CBLocation location) {
            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
                cached.Add(location);
        }

        public static void showRewardedVideo(CBLocation location) {
            if (!cached.Remove(location))
                return;
            if (didDisplayRewardedVideo != null) didDisplayRewardedVideo(location);
            if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, 1);
            if (didDismissRewardedVideo != null) didDismissRewardedVideo(location);
        }
    }
}

// Stand-in for the maker's SDK (ads and analytics): no ad network is reached. A reward video and an
// interstitial are always ready; showing one prints it and reports it at once as watched to the
// end, or closed. Analytics are printed.
using System;

namespace IxdanoSDK
{
    public class AdManager
    {
        public enum InterstitialOperators { None }

        public static event Action<int> OnRewardVideoCompleted;
        public static event Action<int> OnInterstitialStatusChanged;

        public static AdManager Instance { get; } = new AdManager();

        public bool hasRewardVideo() => true;

        public void showRewardVideo(int id)
        {
            UnityEngine.Engine.Print("ad reward video " + id);
            OnRewardVideoCompleted?.Invoke(id);
        }

        public bool CanShowInterstitialAd(bool checkTime) => true;

        public bool HasInterstitial() => true;

        public void ShowInterstitial(bool force, InterstitialOperators op)
        {
            UnityEngine.Engine.Print("ad interstitial");
            OnInterstitialStatusChanged?.Invoke(0);
        }
    }

    public static class SCAnalytics
    {
        public static void LogScreen(string screenName) => UnityEngine.Engine.Print("analytics screen " + screenName);

        public static void LogEvent(string category, string action, string label, long value) =>
            UnityEngine.Engine.Print("analytics event " + category + ", " + action + ", " + label + ", " + value);
    }
}

// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): no ad service is reached; an advert
// is ready once the service is initialised, and showing one prints that it was shown.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        internal static bool initialized;

        public enum DebugLevel
        {
            NONE
        }

        public static bool isSupported => true;

        public static bool allowPrecache { get; set; }

        public static DebugLevel debugLevel { get; set; }

        public static void Initialize(string _appId, bool _testMode) => initialized = true;

        public static bool isReady() => initialized;

        public static void Show(string _zoneId, ShowOptions _options) =>
            Console.WriteLine("Advert shown" + (_options.pause ? ", the game paused behind it" : ""));
    }

    public class ShowOptions
    {
        public bool pause { get; set; }
    }
}

/*
 * Wraps the Unity Ads API. InitAds initializes the service only on supported platforms, with
 * precaching on, debug output off and test mode off. DisplayAdvert shows the default placement
 * with the game paused, and does nothing when no advert is ready.
 */
namespace SwipeLine
{
    using UnityEngine.Advertisements;

    public class Adverts
    {
        // Init adverts.
        public void InitAds()
        {
            if (Advertisement.isSupported)
            {
                Advertisement.allowPrecache = true;
                Advertisement.debugLevel = Advertisement.DebugLevel.NONE;
                Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
            }
        }

        // Display advert.
        public void DisplayAdvert(bool _isVideo)
        {
            if (Advertisement.isReady())
            {
                ShowOptions options = new ShowOptions();
                options.pause = true;
                Advertisement.Show(null, options);
            }
        }
    }
}

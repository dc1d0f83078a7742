/*
 * Gathers shared settings in one static class: a save file name, service endpoints, ad unit
 * identifiers, aspect ratio bounds and an autocomplete limit. Most are compile-time constants. The
 * store link is built by the static constructor from the running application's bundle identifier,
 * so it is ready before the first read of a static field.
 */
using UnityEngine;

public static class Constants {
    public const int pointsXP = 0;
    public const string saveFileName = "Pyramid_Solitaire_Data.json";
    public const string XP_IN_URL = "http://game-api.example/api.php";
    public const string APP_SECRET_ID = "YOUR_APP_SECRET_ID";
    public const string XP_OUT_URL = "http://game-api.example/api.php?method=getClientVars";
    public static string storeURL;
    /// <summary>
    /// 4/3 is about 1.33, which falls between these two bounds.
    /// </summary>
    public static float aspect43_min = 1.3f;
    public static float aspect43_max = 1.5f;
    public static string CURRENT_VERSION = "2.4";
    public const string BottomBannerPhone = "YOUR_BOTTOM_BANNER_PHONE_AD_UNIT_ID";

    public const string BottomBannerTablet = "YOUR_BOTTOM_BANNER_TABLET_AD_UNIT_ID";

    public const string InterstitialPhone = "YOUR_INTERSTITIAL_PHONE_AD_UNIT_ID";

    public const string InterstitialTablet = "YOUR_INTERSTITIAL_TABLET_AD_UNIT_ID";

    public const string RewardVideoPhone = "YOUR_REWARD_VIDEO_PHONE_AD_UNIT_ID";

    public const string RewardVideoTablet = "YOUR_REWARD_VIDEO_TABLET_AD_UNIT_ID";
    
    public const string MediumLandscapePhone = "YOUR_MEDIUM_LANDSCAPE_AD_UNIT_ID";

    public const string MediumLandscapeTablet = "YOUR_MEDIUM_LANDSCAPE_AD_UNIT_ID";

    public static int AutocompleteStrategyMax = 11;

    static Constants()
    {
        storeURL = string.Format("market://details?id={0}", Application.bundleIdentifier);
    }


}

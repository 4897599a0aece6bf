/// <summary>
/// Keeps every ad-network setting as a public static string, grouped by network, with separate
/// Android and iOS fields for each value. The fields are neither const nor readonly, so any code
/// can reassign them at run time, and later reads see the new value. Nothing here chooses a
/// platform or network; each field is read by its name.
/// </summary>
public class AppAdsSettings
{
    //CẤU HÌNH CỦA ADS

    // UnityAds Video Sponsor ads ở index 1
    #region Unity
    public static string AndroidIDUnity = "YOUR_ANDROID_UNITY_GAME_ID";   // Android Game ID trên Unity
    public static string IOSIDUnity = "YOUR_IOS_UNITY_GAME_ID";       // IOS Game ID trên Unity
    public static string DefaultZoneIdUnity = "video"; //Zone mặc định của Video
    public static string RewardedZoneIdUnity = "rewardedVideo"; // Zone riêng của Game đang làm
    /// <summary>
    /// The rewarded zones are numbered 2 to 5 after the unnumbered one, so RewardedZoneIdUnity
    /// holds the first of five.
    /// </summary>
    public static string RewardedZoneIdUnity2 = "rewardedVideo2"; // Zone riêng của Game đang làm
    public static string RewardedZoneIdUnity3 = "rewardedVideo3"; // Zone riêng của Game đang làm
    public static string RewardedZoneIdUnity4 = "rewardedVideo4"; // Zone riêng của Game đang làm
    public static string RewardedZoneIdUnity5 = "rewardedVideo5"; // Zone riêng của Game đang làm
    #endregion

    // Fuse Video Ads ở index 0
    #region Fuse
    //AndroidZoneIdFuse = Placement Name Fuse mà ta đã tạo

    //ContinueAds
    //AndroidZoneIdFuse = Tên Fuse của Ads Continue muốn hiện ads
    public static string AndroidContinueZoneIdFuse = "YOUR_ANDROID_FUSE_CONTINUE_ZONE_ID";
    //DailyAds
    //AndroidZoneIdFuse = Tên Fuse của Ads Daily muốn hiện ads
    public static string AndroidDailyZoneIdFuse = "YOUR_ANDROID_FUSE_DAILY_ZONE_ID";
    /// <summary>
    /// The daily placements follow the same numbering, with the unnumbered field being the first of
    /// five per platform; the continue placement has a single field per platform.
    /// </summary>
    public static string AndroidDailyZoneIdFuse2 = "YOUR_ANDROID_FUSE_DAILY_ZONE_ID_2";
    public static string AndroidDailyZoneIdFuse3 = "YOUR_ANDROID_FUSE_DAILY_ZONE_ID_3";
    public static string AndroidDailyZoneIdFuse4 = "YOUR_ANDROID_FUSE_DAILY_ZONE_ID_4";
    public static string AndroidDailyZoneIdFuse5 = "YOUR_ANDROID_FUSE_DAILY_ZONE_ID_5";

    //IOSZoneIdFuse = Placement Name Fuse mà ta đã tạo

    //ContinueAds
    //IOSZoneIdFuse = Tên Fuse của Ads Continue muốn hiện ads
    public static string IOSContinueZoneIdFuse = "YOUR_IOS_FUSE_CONTINUE_ZONE_ID";
    //DailyAds
    //IOSZoneIdFuse = Tên Fuse của Ads Daily muốn hiện ads
    public static string IOSDailyZoneIdFuse = "YOUR_IOS_FUSE_DAILY_ZONE_ID";
    /// <summary>
    /// Each iOS field mirrors an Android field with the same role, so a new placement has to be
    /// added on both sides.
    /// </summary>
    public static string IOSDailyZoneIdFuse2 = "YOUR_IOS_FUSE_DAILY_ZONE_ID_2";
    public static string IOSDailyZoneIdFuse3 = "YOUR_IOS_FUSE_DAILY_ZONE_ID_3";
    public static string IOSDailyZoneIdFuse4 = "YOUR_IOS_FUSE_DAILY_ZONE_ID_4";
    public static string IOSDailyZoneIdFuse5 = "YOUR_IOS_FUSE_DAILY_ZONE_ID_5";
    #endregion

    #region Chartboost
    public static string AndroidIDChartboost = "YOUR_ANDROID_CHARTBOOST_APP_ID";  // Android game ID trên Chartboost
    public static string IOSIDChartboost = "YOUR_IOS_CHARTBOOST_APP_ID";      // IOS game ID trên Chartboost
    /// <summary>
    /// The signature fields pair with the app ID fields above, one for each platform.
    /// </summary>
    public static string AndroidSignatureChartboost = "YOUR_ANDROID_CHARTBOOST_APP_SIGNATURE";// Android game Signature trên Chartboost
    public static string IOSSignatureChartboost = "YOUR_IOS_CHARTBOOST_APP_SIGNATURE";// IOS game Signature trên Chartboost
    #endregion
    // Thay thế thành unit Video Rewards ID của AdMob mình tạo trên https://apps.admob.com/v2/home?pli=1
    // Admob Video Ads Tạo video trên App Rewarded Video
    #region AdMob

    public static string AndroidIDAdMob = "YOUR_ANDROID_ADMOB_APP_ID";	 //Android game ID
    public static string IOSIDAdMob = "YOUR_IOS_ADMOB_APP_ID";			//IOS game ID
    /// <summary>
    /// The app ID and the ad unit ID are separate values for each platform.
    /// </summary>
    public static string AndroidAdUnitIDAdMob = "YOUR_ANDROID_ADMOB_AD_UNIT_ID";//Android Ad Video ID
    public static string IOSAdUnitIDAdMob = "YOUR_IOS_ADMOB_AD_UNIT_ID";	//IOS Ad Video ID
    #endregion
}

/*
 * Stand-in for the Fuse SDK's FuseMisc types: its errors, the reward handed with a watched ad and
 * the option keys of a rewarded ad.
 */
namespace FuseMisc
{
    public enum FuseError
    {
        NONE,
        NOT_CONNECTED
    }

    public struct RewardedInfo { }

    public static class Constants
    {
        public const string RewardedAdOptionKey_ShowPreRoll = "FuseRewardedAdOptionKey_ShowPreRoll";
        public const string RewardedAdOptionKey_ShowPostRoll = "FuseRewardedAdOptionKey_ShowPostRoll";
    }
}

/*
 * Lists configuration keys, each member carrying a snake_case text through CustomEnumText
 * alongside its enum value. Banner and interstitial settings sit beside one payments timeout. The
 * numeric values follow declaration order, so reordering members changes those numbers while the
 * attached texts stay with their members.
 */
using Assets.scripts.Kernel.Common;

namespace Assets.scripts.Kernel.Configurations
{
    public enum ConfigurationKeys
    {
        [CustomEnumText("banner_enable")]
        BannerEnable,

        [CustomEnumText("banner_disable_views")]
        BannerDisableViews,

        [CustomEnumText("game_count_banner")]
        GameCountBanner,

        [CustomEnumText("game_count_interstitial")]
        GameCountInterstitial,

        [CustomEnumText("interstitial_enable")]
        InterstitalEnable,

        [CustomEnumText("interstitial_on_start")]
        InterstitalOnStart,

        [CustomEnumText("interstitial_on_quit")]
        InterstitalOnQuit,

        [CustomEnumText("interstitial_before_game")]
        InterstitalBeforeGame,

        [CustomEnumText("interstitial_after_game")]
        InterstitalAfterGame,

        [CustomEnumText("interstitial_game_interval")]
        InterstitalGameInterval,

        /// <summary>
        /// Both the member name and its text state the value is in milliseconds.
        /// </summary>
        [CustomEnumText("payments_api_connection_timeout_ms")]
        PaymentsApiConnectionTimeoutInMs
    }
}

/*
 * Configuration groups, each member tagged through CustomEnumText with a lowercase text key.
 */
using Assets.scripts.Kernel.Common;

namespace Assets.scripts.Kernel.Configurations
{
    public enum ConfigurationGroups
    {
        [CustomEnumText("ads")]
        Ads,

        [CustomEnumText("payments")]
        Payments
    }
}

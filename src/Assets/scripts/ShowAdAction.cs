using Assets.scripts.Kernel.Advertising;
using Assets.scripts.Kernel.Common;

namespace Assets.scripts
{
    /// <summary>
    /// Shows the after-game interstitial when the configuration allows it.
    /// </summary>
    public class ShowAdAction : ICrossAction
    {
        public void Act()
        {
            AdManager.Instance.ShowInterstitialAfterGameIfAllowed();
        }
    }
}

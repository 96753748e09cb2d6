/*
 * Carries whether the banner just became visible or hidden to AdBannerVisibilityChanged listeners.
 */
using System;

namespace Assets.scripts.Kernel.Advertising
{
    public class AdVisibilityArgs : EventArgs
    {
        public AdVisibilityArgs(bool visible)
        {
            Visible = visible;
        }

        public bool Visible { get; private set; }
    }
}

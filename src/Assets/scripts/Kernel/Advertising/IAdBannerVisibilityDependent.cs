/*
 * Declares a callback interface whose implementers receive a banner visibility flag.
 */
namespace Assets.scripts.Kernel.Advertising
{
    public interface IAdBannerVisibilityDependent
    {
        void OnVisibilityChanged(bool visible);
    }
}

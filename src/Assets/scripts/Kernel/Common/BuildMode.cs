/*
 * Three build modes; Debug is 0 and therefore the default value.
 */
namespace Assets.scripts.Kernel.Common
{
    public enum BuildMode
    {
        Debug,
        Integration,
        Production
    }
}

/*
 * Declares a single-method interface whose Act takes and returns nothing.
 */
namespace Assets.scripts.Kernel.Common
{
    public interface ICrossAction
    {
        void Act();
    }
}

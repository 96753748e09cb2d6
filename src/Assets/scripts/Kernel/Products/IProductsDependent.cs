/*
 * Declares a callback told whether product loading succeeded.
 */
namespace Assets.scripts.Kernel.Products
{
    public interface IProductsDependent
    {
        void OnLoaded(bool isSuccess);
    }
}

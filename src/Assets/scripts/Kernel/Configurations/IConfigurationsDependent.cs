/*
 * Declares a callback told whether configuration loading succeeded.
 */
namespace Assets.scripts.Kernel.Configurations
{
    public interface IConfigurationsDependent
    {
        void OnLoaded(bool isSuccess);
    }
}

/*
 * Declares a social network contract with one parameterless Login method.
 */
namespace Assets.scripts.Kernel.Social
{
    public interface ISocialNetwork
    {
        void Login();
    }
}

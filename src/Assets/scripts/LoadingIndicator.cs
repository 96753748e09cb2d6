using Assets.scripts.Kernel.Common;

namespace Assets.scripts
{
    /// <summary>
    /// Shown while the player waits for something to load.
    /// </summary>
    public class LoadingIndicator : JigsawBehaviour
    {
        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}

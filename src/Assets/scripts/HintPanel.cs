using Assets.scripts.Kernel.Common;

namespace Assets.scripts
{
    /// <summary>
    /// A hint over the photo editor; it goes once the player has used its gesture.
    /// </summary>
    public class HintPanel : JigsawBehaviour
    {
        public void FadeOut()
        {
            gameObject.SetActive(false);
        }
    }
}

using UnityEngine;

namespace Assets.scripts.Kernel.Common
{
    /// <summary>
    /// Base of the game's behaviours. Awake hands on to OnAwake, which subclasses override instead
    /// of declaring an Awake of their own.
    /// </summary>
    public class JigsawBehaviour : MonoBehaviour
    {
        private void Awake()
        {
            OnAwake();
        }

        protected virtual void OnAwake()
        {
        }
    }
}

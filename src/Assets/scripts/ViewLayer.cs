/*
 * Dims and locks a UI layer through its CanvasGroup and restores it again; IsActive mirrors the
 * last call and starts true at awake.
 */
using Assets.scripts.Kernel.Common;
using UnityEngine;

namespace Assets.scripts
{
    public class ViewLayer : JigsawBehaviour
    {
        private CanvasGroup _canvasGroup;
        public bool IsActive { get; set; }

        protected override void OnAwake()
        {
            base.OnAwake();
            IsActive = true;
            _canvasGroup = GetComponent<CanvasGroup>();
        }

        public void DisableViewLayer()
        {
            IsActive = false;
            // 0.2 alpha leaves the layer faintly visible behind whatever covers it, while
            // interactable false blocks its controls.
            _canvasGroup.alpha = 0.2f;
            _canvasGroup.interactable = false;
        }

        public void EndableViewLayer()
        {
            IsActive = true;
            _canvasGroup.alpha = 1f;
            _canvasGroup.interactable = true;
        }
    }
}

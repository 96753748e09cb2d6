/*
 * Base for modal dialogs that block the underlying view while open. On awake it finds the
 * ViewLayer component on the object named "ViewLayer" and the ViewToggle. EnableModalDialog
 * disables that layer and hides the ad banner if needed. DisableModalDialog re-enables the layer
 * and restores the banner for the current view.
 */
using System.Diagnostics.CodeAnalysis;
using Assets.scripts;
using Assets.scripts.Kernel.Advertising;
using Assets.scripts.Kernel.Common;
using UnityEngine;

[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "In vain!")]
public abstract class ModalDialog : JigsawBehaviour
{
    protected ViewLayer ViewLayer;
    protected ViewToggle ViewToggle;

    protected override void OnAwake()
    {
        base.OnAwake();

        // Requires a scene object named exactly "ViewLayer".
        GameObject game = GameObject.Find("ViewLayer");
        ViewLayer = game.GetComponent<ViewLayer>();
        ViewToggle = FindObjectOfType<ViewToggle>();
    }

    protected void EnableModalDialog()
    {
        ViewLayer.DisableViewLayer();
		AdManager.Instance.HideBannerIfNeeded();
    }

    protected void DisableModalDialog()
    {
        // The banner is restored even when no view layer was found.
        if (ViewLayer != null)
        {
            ViewLayer.EndableViewLayer();
        }

        ViewToggle.SetAdBannerVisibilityOnView();
    }
}

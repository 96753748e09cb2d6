/*
 * A behaviour whose enable and disable handlers do nothing.
 */
using Assets.scripts.Kernel.Common;
using UnityEngine.UI;

public class SettingsView : JigsawBehaviour
{
    private void OnEnable()
    {
    }

    private void OnDisable()
    {

    }
}

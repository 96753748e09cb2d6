/*
 * Shows or hides the top status bar from a view's StatusType: a Start view hides the bar, and any
 * other view shows its title. Only Tab views hide the back arrow.
 */
using Assets.scripts.Kernel.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.scripts
{
    public class StatusBar : JigsawBehaviour
    {
        public GameObject BackArrow;
        public GameObject Title;
        public GameObject OldPrice;

        public void UpdateStatus(StatusType statusType)
        {
            // Returns early, so title and arrow keep their previous state while the bar is hidden.
            if (statusType.type == StatusType.Type.Start)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            var titleText = Title.GetComponentInChildren<Text>();
            titleText.text = statusType.StatusTitle;
            // Arrow is visible for SubCategory and Detail views, the kinds that Back steps up from
            // to another view.
            BackArrow.SetActive(statusType.type != StatusType.Type.Tab);
        }
    }
}

using Assets.scripts.Kernel.Common;
using UnityEngine;

namespace Assets.scripts
{
    /// <summary>
    /// Asks the player to rate the game.
    /// </summary>
    public class ShowRatingDialogAction : ICrossAction
    {
        public void Act()
        {
            Object.FindObjectOfType<ViewToggle>().ShowRatingDialog();
        }
    }
}

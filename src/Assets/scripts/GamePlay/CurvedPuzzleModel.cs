/*
 * An abstract curved-form model that only fixes the name, display name and description; creating
 * and loading pieces is left to subclasses.
 */
using UnityEngine;

namespace Assets.scripts.GamePlay
{
    public abstract class CurvedPuzzleModel : JigsawModel
    {
        public CurvedPuzzleModel()
        {

        }

        public override string Name
        {
            get { return "curved"; }
        }

        public override string DisplayName
        {
            get { return "Curved Form"; }
        }

        public override string Description
        {
            get { return "Puzzle Pieces are round and smooth"; }
        }
    }
}

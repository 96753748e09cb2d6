using UnityEngine;

namespace Assets.scripts.Kernel.Puzzles
{
    /// <summary>
    /// How a puzzle is cut and played: Size is columns x rows of pieces.
    /// </summary>
    public class PuzzleSettings
    {
        public PuzzleSettings()
        {
            ScatterPieces = true;
            Interactable = true;
            MaxAllowedIdForBlenderFile = 25;
        }

        public Vector2 Size { get; set; }

        public string JigsawModelName { get; set; }

        public bool IsPieceRotated { get; set; }

        public bool ScatterPieces { get; set; }

        /// <summary>
        /// The gap between pieces of the unscattered grid, as a share of a piece.
        /// </summary>
        public float Spacing { get; set; }

        public bool Interactable { get; set; }

        /// <summary>
        /// How many piece shapes the model file holds; ids in the model run from 1 to this.
        /// </summary>
        public int MaxAllowedIdForBlenderFile { get; set; }
    }
}

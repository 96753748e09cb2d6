/*
 * Tints pieces by their state through each renderer's material color: full white when a piece is
 * activated or solved, and dimmed to 80% grey when it is deactivated.
 */
using Assets.scripts.Kernel.Puzzles;
using UnityEngine;

namespace Assets.scripts.GamePlay
{
    public class DemoJigsawPuzzle_mac_ios : DemoJigsawPuzzle
    {
        public DemoJigsawPuzzle_mac_ios()
        {

        }

        protected override void OnPieceActivated(PuzzlePiece piece)
        {
            piece.GameObject.GetComponent<Renderer>().material.color = new Color(1,1,1);
        }

        protected override void OnPieceDeactivated(PuzzlePiece piece)
        {
            // Reading Renderer.material gives this renderer its own material instance, so the tint
            // changes only this piece.
            piece.GameObject.GetComponent<Renderer>().material.color = new Color(0.8f,0.8f,0.8f);
        }

        protected override void OnPieceSolved(PuzzlePiece piece)
        {
            piece.GameObject.GetComponent<Renderer>().material.color = new Color(1, 1, 1);
        }
    }
}

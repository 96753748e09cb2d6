using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.scripts.Kernel.Puzzles
{
    /// <summary>
    /// Moves puzzle pieces along z so that the piece being handled and the pieces connected to it
    /// draw in front of or behind the rest.
    /// </summary>
    public class ZIndexSetter
    {
        #region constants

        /// <summary>
        /// Z values grow more negative toward the front. Farest (-0.5) is the back limit and
        /// Nearest (-3) is the front limit.
        /// </summary>
        public const float Farest = -0.5f; //defines the maximum distance to the back
        public const float DistanceToFarest = .2f; //defines the distance between farest point and piece that should be farest
        public const float DistanceToNearest = .2f; //defines the distance between nearest point and piece that should be nearest
        public const float Nearest = -3; //defines the maximum distance to the front

        #endregion constants

        /// <summary>
        /// Puts the piece and its connected group at exactly Nearest (-3). It then spreads the
        /// other unsolved pieces over the narrower inner range, so the group is always in front of
        /// them.
        /// </summary>
        public static void PlaceNearest(PuzzlePiece piece, PuzzlePiece[] pieces)
        {
            var nearestPieces = GetConnectedPieces(piece, pieces);
            nearestPieces.Add(piece);
            Place(nearestPieces.ToArray(), Nearest);

            // Solved pieces keep their current z and are not re-spread.
            var otherPieces = pieces
                .Where(p => !p.IsSolved)
                .Where(p => nearestPieces.All(np => np.Id != p.Id))
                .ToArray();

            Reorder(otherPieces);
        }

        /// <summary>
        /// Sends the group to Farest (-0.5), which lies behind the whole inner range used by
        /// Reorder. No other piece is moved.
        /// </summary>
        public static void PlaceFarest(PuzzlePiece piece, PuzzlePiece[] pieces)
        {
            var connectedPieces = GetConnectedPieces(piece, pieces);
            connectedPieces.Add(piece);
            Place(connectedPieces.ToArray(), Farest);
        }

        /// <summary>
        /// Pieces that share a z value stay together as one layer. The layers are spaced evenly
        /// from back to front, and their current order is kept.
        /// </summary>
        public static void Reorder(PuzzlePiece[] pieces)
        {
            //all pieces which are in same stage shuld get same distance from the camera (z)
            var groupedByDistance = pieces
                .Select(p => new {piece = p, zIndex = p.GameObject.transform.position.z}) //map what is needed
                .GroupBy(dyn => dyn.zIndex) //group by z
                .OrderByDescending(dyn => dyn.Key) //order by z
                .ToArray();

            float farest, nearest;
            CalculateStayingRange(out farest, out nearest);
            
            //calculate how should start the next segment after last segment
            var distance = Math.Abs(farest - nearest);
            // With a single layer, or none, there is no spacing and that layer sits at farest.
            // Example: 4 layers spread over 2.1 are 0.7 apart.
            var stageDistance = groupedByDistance.Length <= 1
                ? 0
                : distance/(groupedByDistance.Length - 1);

            //replace all other pieces
            for (int i = 0; i < groupedByDistance.Length; i++)
            {
                // Layer 0 has the highest z and goes to the back. Example with 4 layers: -0.7,
                // -1.4, -2.1, -2.8.
                var actualDistance = farest - (i*stageDistance);
                Place(groupedByDistance[i].Select(dyn => dyn.piece).ToArray(), actualDistance);
            }
        }

        public static void Place(PuzzlePiece[] pieces, float zIndex)
        {
            foreach (var p in pieces)
            {
                var position = p.GameObject.transform.position;
                position.z = zIndex;
                p.GameObject.transform.position = position;
            }
        }

        /// <summary>
        /// The inner range is -0.7 to -2.8. The check throws when the two margins are large enough
        /// that the range would be inverted.
        /// </summary>
        private static void CalculateStayingRange(out float farest, out float nearest)
        {
            farest = Farest - DistanceToFarest;
            nearest = Nearest + DistanceToNearest;

            if (farest < nearest)
                throw new Exception("Wrong settings for distances to farest and nearest.");
        }

        private static List<PuzzlePiece> GetConnectedPieces(PuzzlePiece piece, PuzzlePiece[] pieces)
        {
            // Single throws if a connected id matches no piece, or more than one piece, in the
            // array.
            return piece.HasAnyConnectedPiece
                ? piece.ConnectedPieceIds.Select(id => pieces.Single(p => p.Id == id)).ToList()
                : new List<PuzzlePiece>();
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.scripts.Kernel.Puzzles
{
    /// <summary>
    /// One piece of a running puzzle. Id is its place in the picture, row by row from 1 at the top
    /// left; ConnectedPieceIds are the other pieces of the group it is joined to.
    /// </summary>
    public class PuzzlePiece
    {
        public PuzzlePiece()
        {
            ConnectedPieceIds = new List<int>();
        }

        public int Id { get; set; }

        public GameObject GameObject { get; set; }

        public bool IsSolved { get; set; }

        public List<int> ConnectedPieceIds { get; set; }

        public bool HasAnyConnectedPiece
        {
            get { return ConnectedPieceIds.Any(); }
        }

        /// <summary>1-based column and row in the picture.</summary>
        public int Column { get; set; }

        public int Row { get; set; }

        /// <summary>Quarter turns clockwise away from upright, 0 to 3.</summary>
        public int Turns { get; set; }

        public bool IsEdge { get; set; }
    }
}

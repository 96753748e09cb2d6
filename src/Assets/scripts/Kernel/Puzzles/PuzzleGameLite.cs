using System;

namespace Assets.scripts.Kernel.Puzzles
{
    /// <summary>
    /// What the lists show of a saved game: its photo, progress in percent and settings.
    /// </summary>
    public class PuzzleGameLite
    {
        public int Id { get; set; }

        public string LocalImagePath { get; set; }

        public int Progress { get; set; }

        public bool IsRotated { get; set; }

        public int PieceCount { get; set; }

        public DateTime LastSavedTime { get; set; }
    }
}

/*
 * Holds one puzzle game and stores it as a JSON file under the persistent data path, one file per
 * photo. The file name comes from the photo: "local_" plus the own photo's file name, or "photo_"
 * plus the pack photo id. Saving again therefore overwrites the same file, and loading by id or by
 * path reads it back. Reads return null when no file exists. The lite list reads every saved file
 * and reduces each one to its photo, progress and settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.scripts.Kernel.Puzzles
{
    /// <summary>
    /// A game of a photo: its settings, time and, once saved, the state of its pieces. One game
    /// per photo is kept, as JSON in the data folder's "SavedGames" folder.
    /// </summary>
    public class PuzzleGame
    {
        private const string SaveFolder = "SavedGames";

        public PuzzleGame()
        {
            Settings = new PuzzleSettings();
            Pieces = new List<PieceState>();
        }

        public Guid GameId { get; set; }

        public PuzzleSettings Settings { get; set; }

        public int PhotoId { get; set; }

        public string LocalImagePath { get; set; }

        public TimeSpan TotalPlayingTime { get; set; }

        public DateTime StartedOn { get; set; }

        public DateTime LastSavedTime { get; set; }

        /// <summary>The model's shape for piece 1; the others follow from it.</summary>
        public int StartingIdInModel { get; set; }

        /// <summary>The pieces as they lay when the game was saved; empty for a new game.</summary>
        public List<PieceState> Pieces { get; set; }

        public static PuzzleGame CreateDefault(int photoId = 0, string imageFilePath = null)
        {
            var game = new PuzzleGame
            {
                GameId = Guid.NewGuid(),
                PhotoId = photoId,
                LocalImagePath = imageFilePath,
                StartedOn = DateTime.UtcNow
            };
            // The upper bound of Random.Next is exclusive, so with the default of 25 this picks a
            // value from 1 to 25 inclusive.
            game.StartingIdInModel = new System.Random().Next(1, game.Settings.MaxAllowedIdForBlenderFile + 1);
            return game;
        }

        public static PuzzleGame Load(int imageId)
        {
            // Returns null when this photo has no saved game.
            return Read(SavePath("photo_" + imageId));
        }

        public static PuzzleGame LoadByLocalImagePath(string path)
        {
            return Read(SavePath("local_" + Path.GetFileName(path)));
        }

        public PuzzleGameLite[] LoadPuzzleGameLites()
        {
            var folder = Path.Combine(Application.persistentDataPath, SaveFolder);
            // Every JSON file in the folder is read, and files that deserialize to null are
            // skipped.
            return !Directory.Exists(folder)
                ? new PuzzleGameLite[0]
                : Directory.GetFiles(folder, "*.json").Select(Read).Where(g => g != null).Select(ExtractPuzzleInfo).ToArray();
        }

        public void Save()
        {
            // This is set before serializing, so the stored JSON carries the time of this save.
            LastSavedTime = DateTime.UtcNow;
            // Creates the folder on the first save.
            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, SaveFolder));
            File.WriteAllText(SavePath(SaveName), JsonConvert.SerializeObject(this));
        }

        public void DeleteExistedSaveGame()
        {
            Delete(SaveName);
        }

        public static void DeleteSaveGameByLocalFileName(string fileName)
        {
            Delete("local_" + fileName);
        }

        public static PuzzleGameLite ExtractPuzzleInfo(PuzzleGame game)
        {
            // The piece count is columns times rows, cut to an int; a 4 x 3 game has 12 pieces.
            var pieceCount = (int)(game.Settings.Size.x * game.Settings.Size.y);
            // Progress is a whole percent rounded down, so 5 of 12 pieces solved gives 500 / 12 =
            // 41. A zero size gives 0 instead of dividing by zero.
            return new PuzzleGameLite
            {
                Id = game.PhotoId,
                LocalImagePath = game.LocalImagePath,
                Progress = pieceCount == 0 ? 0 : game.Pieces.Count(p => p.IsSolved) * 100 / pieceCount,
                IsRotated = game.Settings.IsPieceRotated,
                PieceCount = pieceCount,
                LastSavedTime = game.LastSavedTime
            };
        }

        private string SaveName
        {
            // This name has to match the names that Load, LoadByLocalImagePath and
            // DeleteSaveGameByLocalFileName build, so that the same file is found again.
            get { return LocalImagePath != null ? "local_" + Path.GetFileName(LocalImagePath) : "photo_" + PhotoId; }
        }

        private static string SavePath(string name)
        {
            return Path.Combine(Application.persistentDataPath, SaveFolder, name + ".json");
        }

        private static void Delete(string name)
        {
            // Deleting a game that was never saved does nothing.
            if (File.Exists(SavePath(name)))
            {
                File.Delete(SavePath(name));
            }
        }

        private static PuzzleGame Read(string path)
        {
            // A missing file gives null instead of throwing.
            return File.Exists(path) ? JsonConvert.DeserializeObject<PuzzleGame>(File.ReadAllText(path)) : null;
        }

        /// <summary>
        /// Where a piece lay on the board, its quarter turns, and whether it was solved or joined.
        /// </summary>
        public class PieceState
        {
            public int Id { get; set; }

            public float X { get; set; }

            public float Y { get; set; }

            public int Turns { get; set; }

            public bool IsSolved { get; set; }

            public List<int> ConnectedPieceIds { get; set; }
        }
    }
}

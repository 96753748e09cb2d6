using System.IO;
using Assets.scripts.Kernel.Products;
using UnityEngine;

namespace Assets.scripts.Kernel.Puzzles
{
    /// <summary>
    /// What the screens share to start puzzles: the puzzle manager that carries a game into the
    /// GamePlay scene, and the way back into a saved game.
    /// </summary>
    public class CommonPuzzleBehaviour
    {
        public PuzzleManager AddPuzzleManager()
        {
            var gameObject = new GameObject("PuzzleManager");
            Object.DontDestroyOnLoad(gameObject);
            return gameObject.AddComponent<PuzzleManager>();
        }

        public void LoadSavedPuzzle(PuzzleGame puzzleGame)
        {
            AddPuzzleManager().PrepareForPlayingNewGame(GetImageData(puzzleGame), puzzleGame);
            Application.LoadLevel(SceneName.GamePlay.ToString());
        }

        public void LoadSavedPuzzle(PuzzleGameLite puzzleGameLite)
        {
            LoadSavedPuzzle(LoadGame(puzzleGameLite));
        }

        public static PuzzleGame LoadGame(PuzzleGameLite puzzleGameLite)
        {
            return puzzleGameLite.LocalImagePath != null
                ? PuzzleGame.LoadByLocalImagePath(puzzleGameLite.LocalImagePath)
                : PuzzleGame.Load(puzzleGameLite.Id);
        }

        /// <summary>The game's photo: its own file, or the pack photo of its id.</summary>
        public static ImageData GetImageData(PuzzleGame puzzleGame)
        {
            if (puzzleGame.LocalImagePath != null)
            {
                return new LocalImageData { FilePath = puzzleGame.LocalImagePath, FileName = Path.GetFileName(puzzleGame.LocalImagePath) };
            }
            RemoteImageData image;
            return ProductsManager.Current.PhotoPacks.TryGetImageData(puzzleGame.PhotoId, out image)
                ? image
                : new RemoteImageData { Id = puzzleGame.PhotoId };
        }
    }
}

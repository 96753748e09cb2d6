using System.IO;
using System.Linq;
using Assets.scripts;
using Assets.scripts.GamePlay;
using Assets.scripts.Kernel.Puzzles;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Puzzle.Tests
{
    /// <summary>
    /// A player of the example's scenes: clicks what is shown and moves pieces with the pointer.
    /// </summary>
    public static class Play
    {
        public static void StartMain()
        {
            Scenes.Register();
            Player.LoadScene("Main");
            Assert.True(Player.StepUntil(BlockingWorkStateManager.Instance.IsAllWorksFinished));
        }

        /// <summary>Steps frames until the condition holds, as long as the network may take.</summary>
        public static void Until(System.Func<bool> condition)
        {
            Assert.True(Player.StepUntil(condition));
        }

        public static void AsGuest()
        {
            Click("PlayAsGuestButton");
            Click("GuestButton");
            Player.Wait(0.3f);
        }

        public static void Click(string path)
        {
            Assert.True(Player.Click(Screens.Get<Button>(path)), path);
            Player.Step(2);
        }

        public static bool Shown(string path)
        {
            return Screens.Shown().Any(go => Screens.Path(go) == path || Screens.Path(go).EndsWith("/" + path));
        }

        public static string Text(string path)
        {
            return Screens.Get<Text>(path).text;
        }

        /// <summary>A landscape photo of the player's, in the data folder.</summary>
        public static string Photo(string name, int width = 120, int height = 80)
        {
            var texture = new Texture2D(width, height);
            for (var x = 0; x < width; x++)
            {
                texture.SetPixel(x, 0, new Color(x / (float)width, 0.5f, 0.2f));
            }
            var path = Path.Combine(Application.persistentDataPath, name);
            File.WriteAllBytes(path, name.EndsWith(".png") ? texture.EncodeToPNG() : texture.EncodeToJPG());
            return path;
        }

        /// <summary>A game of the player's photo on the ancient model, started in the GamePlay scene.</summary>
        public static DemoJigsawPuzzle StartGame(PuzzleGame game)
        {
            Scenes.Register();
            new CommonPuzzleBehaviour().AddPuzzleManager().PrepareForPlayingNewGame(CommonPuzzleBehaviour.GetImageData(game), game);
            Player.LoadScene("GamePlay");
            Player.Step(2);
            return Puzzle;
        }

        /// <summary>A new game on the ancient model, of the player's photo or of a pack's photo by id.</summary>
        public static PuzzleGame NewGame(string photo, int columns, int rows, bool rotated, int photoId = 0)
        {
            var game = PuzzleGame.CreateDefault(photoId, photo);
            game.Settings.JigsawModelName = "ancient";
            game.Settings.Size = new Vector2(columns, rows);
            game.Settings.IsPieceRotated = rotated;
            return game;
        }

        /// <summary>A 2x2 game of the player's photo, played a moment and quit from the pause popup.</summary>
        public static void QuitGame(string photoName)
        {
            StartGame(NewGame(Photo(photoName), 2, 2, false));
            Player.Wait(0.3f);
            Click("PauseButton");
            Click("QuitButton");
            Player.Step(2);
        }

        public static DemoJigsawPuzzle Puzzle
        {
            get { return Object.FindObjectOfType<DemoJigsawPuzzle>(); }
        }

        public static PuzzlePiece Piece(int id)
        {
            return Puzzle.Pieces.Single(p => p.Id == id);
        }

        /// <summary>Where a place of the puzzle's own plane is on the screen.</summary>
        public static Vector3 OnScreen(Vector2 place)
        {
            return Puzzle.Camera.WorldToScreenPoint(Puzzle.transform.TransformPoint(place));
        }

        public static Vector3 OnScreen(PuzzlePiece piece)
        {
            return Puzzle.Camera.WorldToScreenPoint(piece.GameObject.transform.position);
        }

        /// <summary>The place of the piece in the picture.</summary>
        public static Vector2 Home(PuzzlePiece piece)
        {
            return new Vector2((piece.Column - 1) * 2, -(piece.Row - 1) * 2);
        }

        public static void Drag(Vector3 from, Vector3 to)
        {
            Player.MouseDown(from.x, from.y);
            Player.Step();
            Player.MouseMove((from.x + to.x) / 2, (from.y + to.y) / 2);
            Player.Step();
            Player.MouseMove(to.x, to.y);
            Player.Step();
            Player.MouseUp(to.x, to.y);
            Player.Step();
        }

        public static void Tap(PuzzlePiece piece)
        {
            var at = OnScreen(piece);
            Player.MouseDown(at.x, at.y);
            Player.Step();
            Player.MouseUp(at.x, at.y);
            Player.Step();
        }

        /// <summary>Lays each piece apart from the others, outside the board, to be picked alone.</summary>
        public static void Spread()
        {
            foreach (var piece in Puzzle.Pieces)
            {
                piece.GameObject.transform.localPosition = new Vector3(-4 - 3 * ((piece.Id - 1) % 4), 6 - 3 * ((piece.Id - 1) / 4), piece.GameObject.transform.localPosition.z);
            }
        }

        /// <summary>Turns every piece upright, tap by tap, and drags each to its place.</summary>
        public static void SolveAll()
        {
            Spread();
            foreach (var piece in Puzzle.Pieces)
            {
                for (var i = 0; i < 4 && piece.Turns != 0; i++)
                {
                    Tap(piece);
                }
                if (!piece.IsSolved)
                {
                    Drag(OnScreen(piece), OnScreen(Home(piece)));
                }
            }
        }
    }
}

/*
 * Drives one game on the scene's puzzle. PrepareForPlayingNewGame starts loading the photo, and
 * StartGame or StartPreview may arrive before or after the photo does; whichever comes last calls
 * Begin, which hands the game and photo to the puzzle. Only a start that is not a preview
 * subscribes to Solved and sets _playing. That flag decides which single history is sent: a
 * completion from OnSolved or a cancellation from CancelGame, and each of them clears the flag so
 * the other is not sent as well. Pausing, resuming, saving and cancelling all need Puzzle to be
 * set.
 */
using System;
using System.IO;
using Assets.scripts.GamePlay;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Products;
using Assets.scripts.Kernel.Stats;
using Assets.scripts.Kernel.Tasks;
using UnityEngine;

namespace Assets.scripts.Kernel.Puzzles
{
    /// <summary>
    /// Runs a game of a photo on the scene's puzzle: loads the photo, starts the game once it is
    /// there, and pauses, saves or cancels it. A played game (not a preview) writes its play
    /// history when it is solved or cancelled.
    /// </summary>
    public class PuzzleManager : JigsawBehaviour
    {
        private PuzzleGame _game;
        private Texture2D _photo;
        /// <summary>
        /// Set by a start request that arrives before the photo, and cleared by Begin.
        /// </summary>
        private bool _startRequested;
        /// <summary>
        /// Holds the kind of the most recent start request.
        /// </summary>
        private bool _preview;
        /// <summary>
        /// True from a played Begin until the game is solved or cancelled; it also prevents
        /// subscribing to Solved twice.
        /// </summary>
        private bool _playing;

        /// <summary>
        /// Runs the pushes of quit games to their end: it is kept across scenes, while the GamePlay
        /// scene destroys this manager with itself.
        /// </summary>
        private static JigsawBehaviour _historyRunner;

        public DemoJigsawPuzzle Puzzle { get; set; }

        public ImageData Image { get; private set; }

        public bool CanStartGame
        {
            get { return _photo != null && Puzzle != null; }
        }

        public void PrepareForPlayingNewGame(ImageData image, PuzzleGame game)
        {
            Image = image;
            _game = game;
            // Cleared so that a start request waits for this game's photo instead of using one
            // from an earlier game.
            _photo = null;
            var task = new LoadPhotoTask(image);
            task.Ended += (sender, args) =>
            {
                _photo = task.Result;
                // A start request made while the photo was loading begins the game now.
                if (_startRequested)
                {
                    Begin();
                }
            };
            task.ExecuteCoroutine(this);
        }

        public void StartPreview()
        {
            Request(true);
        }

        public void StartGame()
        {
            Request(false);
        }

        public void PauseGame()
        {
            Puzzle.Pause();
        }

        public void ResumeGame()
        {
            Puzzle.Resume();
        }

        public void SaveGame()
        {
            Puzzle.CaptureState();
            _game.Save();
        }

        public void CancelGame()
        {
            if (_playing)
            {
                _playing = false;
                Puzzle.Solved -= OnSolved;
                var history = CreateHistory();
                history.CancelledOn = DateTime.UtcNow;
                // The runner is created on the first cancel and reused for every later one.
                if (_historyRunner == null)
                {
                    _historyRunner = new GameObject("HistoryRunner").AddComponent<JigsawBehaviour>();
                    DontDestroyOnLoad(_historyRunner.gameObject);
                }
                _historyRunner.StartCoroutine(new StatisticManager().PushCancelGameHistory(_historyRunner, history));
            }
            // The puzzle is cancelled in every case, including a preview.
            Puzzle.Cancel();
        }

        private void Request(bool preview)
        {
            _preview = preview;
            _startRequested = true;
            // If the photo is already loaded, the game begins at once; otherwise the task's Ended
            // handler begins it.
            if (_photo != null)
            {
                Begin();
            }
        }

        private void Begin()
        {
            _startRequested = false;
            // A preview never subscribes, so it sends no history, and a second Begin while a game
            // is playing does not subscribe again.
            if (!_preview && !_playing)
            {
                _playing = true;
                Puzzle.Solved += OnSolved;
            }
            Puzzle.StartPuzzle(_game, _photo);
        }

        private void OnSolved(object sender, EventArgs args)
        {
            _playing = false;
            Puzzle.Solved -= OnSolved;
            var history = CreateHistory();
            history.CompletedOn = DateTime.UtcNow;
            StartCoroutine(StatisticManager.ProcessHistoryData(history.UserId, this, history));
        }

        private PlayHistory CreateHistory()
        {
            var user = GameSettings.Instance.User;
            var isLocal = _game.LocalImagePath != null;
            // A pack photo that has no matching pack gets a null pack id.
            var pack = isLocal ? null : ProductsManager.Current.PhotoPacks.GetByPhotoId(_game.PhotoId);
            return new PlayHistory
            {
                GameId = _game.GameId,
                UserId = user != null ? user.UserId : (int?)null,
                InstallationId = GameSettings.Instance.InstallationId,
                RemoteImageId = isLocal ? (int?)null : _game.PhotoId,
                RemotePackId = pack != null ? pack.PackInfo.Id : (int?)null,
                LocalImageUri = isLocal ? Path.GetFileName(_game.LocalImagePath) : null,
                StartedOn = _game.StartedOn,
                NumberOfPieces = (short)(_game.Settings.Size.x * _game.Settings.Size.y),
                ShapeTypeofPieces = (byte)ShapeTypeOfPiece.Jigsaw,
                Rotation = _game.Settings.IsPieceRotated
            };
        }
    }
}

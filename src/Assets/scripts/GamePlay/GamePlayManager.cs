/*
 * Drives the gameplay screen around the puzzle that the PuzzleManager holds. Start links the
 * scene's DemoJigsawPuzzle to the manager, subscribes to its events, wires the UI controls and
 * only then starts the game; OnDestroy undoes this and destroys the manager's object. Puzzle
 * events switch the control buttons, the pause popup, the congrats panel, sounds, the ad banner
 * and analytics. A pause requested from the button or from Escape goes through the manager, and
 * the UI reacts when the Paused event comes back. After a win, Play New Game queues a rating or ad
 * action and loads the Main scene.
 */
using System;
using System.Collections;
using Assets.scripts.Extensions;
using Assets.scripts.Kernel.Advertising;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Puzzles;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.scripts.GamePlay
{
    public class GamePlayManager : JigsawBehaviour
    {
        /// <summary>
        /// Only one mode exists, so every pause shows the normal popup; the switches in the pause
        /// and resume handlers branch on this value.
        /// </summary>
        private enum PauseMode
        {
            Normal
        }

        public AudioClip PieceSolvedClip;

        public AudioClip PuzzleSolvedClip;

        public AudioSource AudioSource;

        public Text StopWatchDisplay;

        public Button PauseButton;

        public Button BackToDefaultZoomButton;

        public Canvas PausePopup;

        public Button ResumeButton;

        public Button QuitButton;

        public Button SaveButton;

        public Button SavedButton;

        public FpsCalculator FpsCalculator;

        public AutoQualityChooser AutoQualitySelector;

        public Button ScatterPiecesButton;

        public Toggle ToggleEdgePiecesButton;

        public Canvas CongratsPanel;

        public Text QuickStatsText;

        public Button PlayNewGameButton;

        public Canvas TutorialsOverlay;

        private PuzzleManager _puzzleManager;

        private PauseMode _pauseMode;

        private int? _vertextCount;

        private AnalyticManager _analyticManager;

        private void Start()
        {
            _puzzleManager = FindObjectOfType<PuzzleManager>();

            // The puzzle must be assigned before the subscriptions below, since they all go
            // through _puzzleManager.Puzzle.
            _puzzleManager.Puzzle = FindObjectOfType<DemoJigsawPuzzle>();

            _analyticManager = FindObjectOfType<AnalyticManager>();
            _analyticManager.LogScreen("GamePlay");

            _puzzleManager.Puzzle.Started += PuzzleOnStarted;
            _puzzleManager.Puzzle.Cancelled += PuzzleOnCancelled;
            _puzzleManager.Puzzle.PieceSolved += PuzzleOnPieceSolved;
            _puzzleManager.Puzzle.PieceRelativelyMatched += PuzzleOnPieceRelativelyMatched;
            _puzzleManager.Puzzle.Solved += PuzzleOnSolved;
            _puzzleManager.Puzzle.Paused += PuzzleOnPaused;
            _puzzleManager.Puzzle.Resumed += PuzzleOnResumed;
            _puzzleManager.Puzzle.BoardZoomed += PuzzleOnBoardZoomed;
            _puzzleManager.Puzzle.BoardMoved += PuzzleOnBoardMoved;

            PauseButton.onClick.AddListener(OnPauseButtonClicked);
            BackToDefaultZoomButton.onClick.AddListener(OnBackToDefaultZoomButtonClicked);
            ResumeButton.onClick.AddListener(OnResumePopupButtonClicked);
            QuitButton.onClick.AddListener(OnQuitPopupButtonClicked);
            SaveButton.onClick.AddListener(OnSavePopupButtonClicked);
            ScatterPiecesButton.onClick.AddListener(OnScatterPiecesClicked);
            ToggleEdgePiecesButton.onValueChanged.AddListener(OnToggleEdgePiecesValueChanged);
            PlayNewGameButton.onClick.AddListener(OnPlayNewGameButtonClicked);

            // Called last so that every handler and button is already attached when the game
            // starts.
            _puzzleManager.StartGame();
        }

        private void Update()
        {
            // Escape takes the same path as the pause button; on Android the Back key also arrives
            // as Escape.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnPauseButtonClicked();
            }
        }

        private void LateUpdate()
        {
        }

        private void OnGUI()
        {
            // OnGUI can run several times a frame, and each run rewrites the stopwatch text from
            // the puzzle's running total.
            if (_puzzleManager != null && _puzzleManager.Puzzle != null)
            {
                DisplayPlayedTime();
            }
        }

        private void OnDestroy()
        {
            _puzzleManager.Puzzle.Started -= PuzzleOnStarted;
            _puzzleManager.Puzzle.Cancelled -= PuzzleOnCancelled;
            _puzzleManager.Puzzle.PieceSolved -= PuzzleOnPieceSolved;
            _puzzleManager.Puzzle.PieceRelativelyMatched -= PuzzleOnPieceRelativelyMatched;
            _puzzleManager.Puzzle.Solved -= PuzzleOnSolved;
            _puzzleManager.Puzzle.Paused -= PuzzleOnPaused;
            _puzzleManager.Puzzle.Resumed -= PuzzleOnResumed;
            _puzzleManager.Puzzle.BoardZoomed -= PuzzleOnBoardZoomed;
            _puzzleManager.Puzzle.BoardMoved -= PuzzleOnBoardMoved;
            // The puzzle is cleared before the manager's object is destroyed, so the manager no
            // longer points at this scene's puzzle.
            _puzzleManager.Puzzle = null;

            PauseButton.onClick.RemoveAllListeners();
            QuitButton.onClick.RemoveAllListeners();
            SaveButton.onClick.RemoveAllListeners();
            BackToDefaultZoomButton.onClick.RemoveAllListeners();
            ScatterPiecesButton.onClick.RemoveAllListeners();
            ToggleEdgePiecesButton.onValueChanged.RemoveAllListeners();
            PlayNewGameButton.onClick.RemoveAllListeners();

            Destroy(_puzzleManager.gameObject);
        }

        private void OnPauseButtonClicked()
        {
            // The mode is set before PauseGame, because PuzzleOnPaused reads it when the Paused
            // event arrives.
            _pauseMode = PauseMode.Normal;
            _puzzleManager.PauseGame();
        }

        private void OnBackToDefaultZoomButtonClicked()
        {
            _puzzleManager.Puzzle.ResetToDefaultCameraView();
        }

        private void OnResumePopupButtonClicked()
        {
            _puzzleManager.ResumeGame();
        }

        private void OnQuitPopupButtonClicked()
        {
            _puzzleManager.CancelGame();
        }

        private void OnSavePopupButtonClicked()
        {
            _puzzleManager.SaveGame();
            
            // Swapping Save for Saved shows that the save was done; PuzzleOnPaused puts Save back
            // on the next pause.
            SaveButton.gameObject.SetActive(false);
            SavedButton.gameObject.SetActive(true);
        }

        private void OnPlayNewGameButtonClicked()
        {
            // The count is raised before RegisterAfterGameAction, so its every-fifth-game check
            // sees the new value.
            GameSettings.Instance.GameSolvedCount++;
            RegisterAfterGameAction();
            BackToMain();
        }

        private void OnScatterPiecesClicked()
        {
            _puzzleManager.Puzzle.RescatterPieces();
        }

        private void OnToggleEdgePiecesValueChanged(bool isOn)
        {
            _puzzleManager.Puzzle.ToggleEdgePieces(isOn);
        }

        private void PuzzleOnStarted(object sender, EventArgs e)
        {
            EnableFunctionsGUI();
            // Hides the banner while a puzzle is being played; PuzzleOnSolved may bring it back.
            AdManager.Instance.HideBannerIfNeeded();
        }

        private void PuzzleOnCancelled(object sender, EventArgs eventArgs)
        {
            BackToMain();
        }

        private void PuzzleOnPieceSolved(object sender, EventArgs e)
        {
            PlayPieceSolvedSound();
        }

        /// <summary>
        /// A relative match between pieces gets the same sound as a piece solved in place.
        /// </summary>
        private void PuzzleOnPieceRelativelyMatched(object sender, EventArgs eventArgs)
        {
            PlayPieceSolvedSound();
        }

        private void PuzzleOnSolved(object sender, EventArgs e)
        {
            DisableFunctionsGUI();
            
            // The stopwatch is hidden so it does not sit over the congrats panel, which shows the
            // final time.
            StopWatchDisplay.gameObject.SetActive(false);

            ZoomToCongrats();

            DisplayCongrats();

            PlayPuzzleSolvedSound();

            // The save is deleted once the puzzle is solved, so a finished puzzle cannot be
            // resumed.
            _puzzleManager.Puzzle.Data.DeleteExistedSaveGame();

            AdManager.Instance.ShowBannerIfAllowed();

            _analyticManager.SendPuzzleSolvedAnalytic(_puzzleManager.Puzzle.Data);
        }

        private void PuzzleOnPaused(object sender, EventArgs eventArgs)
        {
            DisableFunctionsGUI();

            switch (_pauseMode)
            {
                case PauseMode.Normal:

                    PausePopup.gameObject.SetActive(true);
                    SaveButton.gameObject.SetActive(true);
                    SavedButton.gameObject.SetActive(false);
                    break;
            }
        }

        private void PuzzleOnResumed(object sender, EventArgs eventArgs)
        {
            EnableFunctionsGUI();

            switch (_pauseMode)
            {
                case PauseMode.Normal:

                    PausePopup.gameObject.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// The first move or zoom turns its gameplay hint off in the shared GameSettings.
        /// </summary>
        private static void PuzzleOnBoardMoved(object sender, EventArgs e)
        {
            GameSettings.Instance.DisplayHints.DisplayMoveHintForGameplay = false;
        }

        private static void PuzzleOnBoardZoomed(object sender, EventArgs eventArgs)
        {
            GameSettings.Instance.DisplayHints.DisplayZoomHintForGameplay = false;
        }
        
        /// <summary>
        /// Hides the in-game controls and the tutorial overlay while paused or after a win;
        /// EnableFunctionsGUI shows the same set again.
        /// </summary>
        private void DisableFunctionsGUI()
        {
            PauseButton.gameObject.SetActive(false);
            BackToDefaultZoomButton.gameObject.SetActive(false);
            ScatterPiecesButton.gameObject.SetActive(false);
            ToggleEdgePiecesButton.gameObject.SetActive(false);
            TutorialsOverlay.gameObject.SetActive(false);
        }

        private void EnableFunctionsGUI()
        {
            PauseButton.gameObject.SetActive(true);
            BackToDefaultZoomButton.gameObject.SetActive(true);
            ScatterPiecesButton.gameObject.SetActive(true);
            ToggleEdgePiecesButton.gameObject.SetActive(true);
            TutorialsOverlay.gameObject.SetActive(true);
        }

        private void DisplayPlayedTime()
        {
            if (_puzzleManager.Puzzle.Data != null)
            {
                StopWatchDisplay.text = GetPlayedTimeText(_puzzleManager.Puzzle.Data.TotalPlayingTime);
            }            
        }

        private void ZoomToCongrats()
        {
            _puzzleManager.Puzzle.ZoomToCongrats();
        }

        private void DisplayCongrats()
        {
            string quickState = GetPlayedTimeText(_puzzleManager.Puzzle.Data.TotalPlayingTime);
            
            QuickStatsText.text = quickState;

            CongratsPanel.gameObject.SetActive(true);
        }

        private static void RegisterAfterGameAction()
        {
            // A rating dialog is queued only for an unrated app on every fifth solved game with an
            // English, German or Vietnamese system language; at count 10 with German it is queued,
            // and at count 11 an ad is queued instead.
            if (!GameSettings.Instance.AppRated && GameSettings.Instance.GameSolvedCount%5 == 0 &&
                (Application.systemLanguage == SystemLanguage.English ||
                 Application.systemLanguage == SystemLanguage.German ||
                 Application.systemLanguage == SystemLanguage.Vietnamese))
            {
                AfterGameActionQueue.Instance.AddAction(new ShowRatingDialogAction());
            }
            else
            {
                AfterGameActionQueue.Instance.AddAction(new ShowAdAction());
            }
        }

        private static void BackToMain()
        {
            // Leaving the scene destroys this object, so OnDestroy runs and removes the handlers.
            Application.LoadLevel("Main");
        }

        private static string GetPlayedTimeText(TimeSpan playedTime)
        {
            // Under an hour the text is mm:ss, so 75 seconds shows "01:15"; from one hour on it is
            // hh:mm:ss, so 1 h 2 min 3 s shows "01:02:03".
            return playedTime.Hours < 1 ? 
                string.Format("{0:00}:{1:00}", playedTime.Minutes, playedTime.Seconds) : 
                string.Format("{0:00}:{1:00}:{2:00}", playedTime.Hours, playedTime.Minutes, playedTime.Seconds);
        }

        private void PlayPieceSolvedSound()
        {
            if (GameSettings.Instance.PlaySounds && AudioSource != null && PieceSolvedClip != null)
            {
                AudioSource.PlayOneShot(PieceSolvedClip);
            }
        }

        private void PlayPuzzleSolvedSound()
        {
            if (GameSettings.Instance.PlaySounds && AudioSource != null && PuzzleSolvedClip != null)
            {
                StartCoroutine(PlayMultiple());
            }
        }

        /// <summary>
        /// Plays the clip four times, one frame apart, so the one-shots overlap.
        /// </summary>
        private IEnumerator PlayMultiple()
        {
            AudioSource.PlayOneShot(PuzzleSolvedClip);
            yield return null;
            AudioSource.PlayOneShot(PuzzleSolvedClip);
            yield return null;
            AudioSource.PlayOneShot(PuzzleSolvedClip);
            yield return null;
            AudioSource.PlayOneShot(PuzzleSolvedClip);
            yield return null;
        }
    }
}

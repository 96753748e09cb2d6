/*
 * Modal dialog offered for a puzzle that has a saved game. Open stores the image and game, shows
 * the dialog and starts loading the thumbnail asynchronously. It fills progress, rotation, piece
 * count and last-saved time from a summary extracted from the game. SetupNewGame closes and opens
 * the setup dialog for the same image; ResumeGame loads the saved game.
 */
using System;
using System.Globalization;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Puzzles;
using Assets.scripts.Kernel.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class ResumeDialog : ModalDialog {
    public RawImage Image;
    private ImageData _image;
    private PuzzleGame _puzzleGame;

    public Text ProgressText;
    public Text RotationText;
    public Text PieceCountText;
    public Text LastSavedTimeText;

    private void OnEnable() {
        EnableModalDialog();
    }

    private void OnDisable() {
        DisableModalDialog();
    }

    public void Open(ImageData image, PuzzleGame puzzleGame) {
        _puzzleGame = puzzleGame;
        _image = image;
        gameObject.SetActive(true);
        LoadThumbnail(image);
        var puzzleGameLite = PuzzleGame.ExtractPuzzleInfo(_puzzleGame);
        FillStatusTexts(puzzleGameLite);
        LastSavedTimeText.text = puzzleGameLite
            .LastSavedTime.ToLocalTime().ToString(CultureInfo.CurrentCulture);
    }

    private void LoadThumbnail(ImageData image) {
        var loadThumbnailTask = new LoadThumbnailTask(image, null, null);
        // The texture is assigned only when the task's Ended event fires, so the image keeps its
        // previous texture until then.
        loadThumbnailTask.Ended += delegate(object sender, EventArgs args) {
            var loadedThumbnailTask = (LoadThumbnailTask)sender;
            Image.texture = loadedThumbnailTask.Result;
        };
        // Runs as a coroutine on this dialog, which is already active because Open calls SetActive
        // before LoadThumbnail.
        loadThumbnailTask.ExecuteCoroutine(this);
    }

    private void FillStatusTexts(PuzzleGameLite lite) {
        ProgressText.text = "PROGRESS: " + lite.Progress + "%";
        RotationText.text = "ROTATION: " + (lite.IsRotated ? "YES" : "NO");
        PieceCountText.text = "PIECES: " + lite.PieceCount;
    }

    public void Close() {
        gameObject.SetActive(false);
    }

    public void SetupNewGame() {
        Close();
        ViewToggle.ShowSetupDialog(_image);
    }

    public void ResumeGame() {
        var commonPuzzleBehaviour = new CommonPuzzleBehaviour();
        // Uses the game passed to the last Open call; before any Open it is null.
        commonPuzzleBehaviour.LoadSavedPuzzle(_puzzleGame);
    }
}

/*
 * Modal dialog where the player picks piece count and rotation for an image before starting a
 * puzzle. Open stores the image and disables Play. When the opening animation ends, ShowPuzzle
 * creates a PuzzleManager, hooks the slider and the demo puzzle's Started and Cancelled events,
 * and fires the slider at its minimum. Each slider change cancels the running preview, and
 * PuzzleOnCancelled rebuilds the settings and starts a new one; Started hides the loading text and
 * enables Play if the manager allows it. Close cancels with the size flag cleared, so the cancel
 * handler tears down the manager and hides the dialog instead.
 */
using System;
using Assets.scripts;
using Assets.scripts.GamePlay;
using Assets.scripts.Kernel.Advertising;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Puzzles;
using UnityEngine;
using UnityEngine.UI;

public class SetupDialog : ModalDialog
{
    /// <summary>
    /// The grid is these minimums times the slider value, keeping a 5:3 shape: multiplier 2 gives
    /// 10 by 6, that is 60 pieces.
    /// </summary>
    private const int SizeXMin = 5;
    private const int SizeYMin = 3;
    private int _sizeX;
    private int _sizeY;
    public Text PieceNumberText;
    public Slider PieceNumberSlider;
    public Toggle RotationToggle;

    public GameObject Status;
    public Button PlayButton;

    private PuzzleManager _puzzleManager;
    private ImageData _image;
    private PuzzleGame _dataForPreview;
    private bool _changeInSize;

    private AnalyticManager _analyticManager;
    protected override void OnAwake()
    {
        base.OnAwake();
        _analyticManager = FindObjectOfType<AnalyticManager>();
    }

    void OnEnable()
    {
        EnableModalDialog();
    }

    void OnDisable()
    {
        DisableModalDialog();
    }

    public void Open(ImageData data)
    {
        gameObject.SetActive(true);
        _image = data;
        // Play stays disabled until a preview raises Started.
        PlayButton.enabled = false;
    }

    public void Close()
    {
        // The flag is cleared before CancelGame, so PuzzleOnCancelled takes the teardown branch
        // instead of starting another preview.
        ShowLoadingText();
        _changeInSize = false;
        _puzzleManager.CancelGame();
    }

    public void SetupNewGame()
    {
        var puzzleGame = CreatePuzzleDataForPlay(_image);

        // Analytics see the play settings built just above, before the manager is prepared and the
        // scene changes.
        _analyticManager.SendPuzzleStartAnalytic(puzzleGame);

        _puzzleManager.PrepareForPlayingNewGame(_image, puzzleGame);
        Application.LoadLevel(SceneName.GamePlay.ToString());
        AdManager.Instance.ShowInterstitialBeforeGameIfAllowed();
    }

    void OnSliderValueChanged(float value)
    {
        // The slider value is truncated, so 2.7 gives multiplier 2, a 10 by 6 grid and the text
        // "60".
        var multiplier = (int) value;
        _sizeX = SizeXMin * multiplier;
        _sizeY = SizeYMin * multiplier;

        PieceNumberText.text = (_sizeX * _sizeY).ToString();
        // Without a manager only the text updates; with one, cancelling is how a new preview gets
        // started.
        if (_puzzleManager != null)
        {
            _changeInSize = true;
            _puzzleManager.CancelGame(); //preview again
        }
    }

    void PuzzleOnStarted(object sender, EventArgs eventArgs)
    {
        HideLoadingText();
        PlayButton.enabled = _puzzleManager.CanStartGame;
    }

    void HideLoadingText()
    {
        Status.SetActive(false);
    }

    void ShowLoadingText()
    {
        Status.SetActive(true);
    }

    void PuzzleOnCancelled(object sender, EventArgs eventArgs)
    {
        if (_changeInSize)
        {
            // The first preview after opening builds its settings; later changes only resize that
            // same settings object.
            if (_dataForPreview == null)
                _dataForPreview = CreatePuzzleDataForPreview(_image);
            else
            {
                _dataForPreview.Settings.Size = new Vector2(_sizeX, _sizeY);
            }

            // The manager is prepared again only if it has no image yet or holds a different image
            // than this dialog; otherwise the prepared image is reused with the updated size.
            if (_puzzleManager.Image == null || CheckImageDataChange())
            {
                _puzzleManager.PrepareForPlayingNewGame(_image, _dataForPreview);
            }
            _puzzleManager.StartPreview();
        }
        else //Close
        {
            DestroyPuzzleManager();
            _dataForPreview = null;
            gameObject.SetActive(false);
        }
    }

    private bool CheckImageDataChange()
    {
        // Remote images match by Id, local ones by file path ignoring case, and any other
        // ImageData kind throws NotSupportedException.
        if (_puzzleManager.Image is RemoteImageData)
        {
            return ((RemoteImageData) _puzzleManager.Image).Id != ((RemoteImageData) _image).Id;
        }
        if (_puzzleManager.Image is LocalImageData)
        {
            return !string.Equals(((LocalImageData) _puzzleManager.Image).FilePath, ((LocalImageData) _image).FilePath,
                StringComparison.OrdinalIgnoreCase);
        }
        throw new NotSupportedException();
    }

    /// <summary>
    /// Handlers are removed before the manager object is destroyed so a later Started, Cancelled
    /// or slider event does not reach this dialog, and the next opening adds its own once.
    /// </summary>
    private void DestroyPuzzleManager()
    {
        var puzzle = _puzzleManager.Puzzle;
        // Every child under the puzzle object is destroyed, then the handlers are removed.
        foreach (Transform child in puzzle.transform)
        {
            Destroy(child.gameObject);
        }

        puzzle.Started -= PuzzleOnStarted;
        puzzle.Cancelled -= PuzzleOnCancelled;
        PieceNumberSlider.onValueChanged.RemoveListener(OnSliderValueChanged);

        _puzzleManager.Puzzle = null;
        // DestroyImmediate removes the manager object within this frame instead of at the end of
        // it.
        DestroyImmediate(_puzzleManager.gameObject);
    }

    public void OnSetupDialogAnimationEnd()
    {
        ShowPuzzle();
    }

    private void ShowPuzzle()
    {
        var commonPuzzleBehaviour = new CommonPuzzleBehaviour();
        _puzzleManager = commonPuzzleBehaviour.AddPuzzleManager();

        PieceNumberSlider.onValueChanged.AddListener(OnSliderValueChanged);

        // The demo puzzle's Started and Cancelled events drive the preview cycle handled in this
        // class.
        _puzzleManager.Puzzle = FindObjectOfType<DemoJigsawPuzzle>();
        _puzzleManager.Puzzle.Started += PuzzleOnStarted;
        _puzzleManager.Puzzle.Cancelled += PuzzleOnCancelled;

        PieceNumberSlider.value = PieceNumberSlider.minValue;
        // Setting a Slider value that is already current does not raise onValueChanged, so the
        // explicit Invoke guarantees the first preview starts.
        PieceNumberSlider.onValueChanged.Invoke(PieceNumberSlider.minValue);
    }

    private PuzzleGame CreatePuzzleDataForPreview(ImageData imageData)
    {
        var gameTemplate = CreateBasePuzzleGame(imageData);
        gameTemplate.Settings.JigsawModelName = FindObjectOfType<DemoJigsawPuzzle>().JigsawModelName;
        gameTemplate.Settings.Size = new Vector2(_sizeX, _sizeY);
        // The preview shows an unrotated, unscattered grid with small gaps that the player cannot
        // touch.
        gameTemplate.Settings.IsPieceRotated = false;
        gameTemplate.Settings.ScatterPieces = false;
        gameTemplate.Settings.Spacing = 0.03f;
        gameTemplate.Settings.Interactable = false;

        return gameTemplate;
    }

    private PuzzleGame CreatePuzzleDataForPlay(ImageData imageData)
    {
        var gameTemplate = CreateBasePuzzleGame(imageData);
        gameTemplate.Settings.JigsawModelName = FindObjectOfType<DemoJigsawPuzzle>().JigsawModelName;
        gameTemplate.Settings.Size = IsDevPlayMode() ? new Vector2(3, 2) : new Vector2(_sizeX, _sizeY);
        // Unlike the preview, the play settings take rotation from the toggle and keep the default
        // scatter, spacing and interactivity.
        gameTemplate.Settings.IsPieceRotated = RotationToggle.isOn;

        return gameTemplate;
    }

    private static PuzzleGame CreateBasePuzzleGame(ImageData imageData)
    {
        PuzzleGame gameTemplate;

        // Remote images create the game from their Id and local ones from their file path; any
        // other kind throws NotSupportedException.
        if (imageData is RemoteImageData)
        {
            gameTemplate = PuzzleGame.CreateDefault(((RemoteImageData) imageData).Id);
        }
        else if (imageData is LocalImageData)
        {
            gameTemplate = PuzzleGame.CreateDefault(imageFilePath: ((LocalImageData) imageData).FilePath);
        }
        else
        {
            throw new NotSupportedException();
        }
        return gameTemplate;
    }

    private static bool IsDevPlayMode()
    {
        return false;
    }
}

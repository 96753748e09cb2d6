/*
 * Picks a quality level at start, either the highest or one estimated from hardware and screen
 * size. It then measures frame rate at a fixed rate and steps the level down below
 * MinAcceptableFps, or up when fps exceeds it by more than ThresholdFps. Each step is followed by
 * one skipped check, and stepping back to the level just left doubles the upward margin. A level
 * change made elsewhere stops adjustment when DisableAfterManualQualityChange is set.
 */
using Assets.scripts.Kernel.Common;
using UnityEngine;
using Assets.scripts.Kernel;

public class AutoQualityChooser : JigsawBehaviour
{
    public float MinAcceptableFps = 20;
    public bool DisableAfterManualQualityChange = true;
    public float CheckPerSecond = 1;
    public float ThresholdFps = 5;
    public bool ForceBestQualityOnStart;

    private bool _isDisabled = false;
    private int _previousQuality = -1;
    private float _minThreshold;
    private float _maxThreshold;
    private int _frameCount = 0;
    private float _nextUpdate;
    private bool _ignoreOneIteration = true;
    private bool _testIteration;

    [HideInInspector]
    public float CurrentFps { get; private set; }
    [HideInInspector]
    public string CurrentQualityName { get { return QualitySettings.names[CurrentQualityLevel];} }
    [HideInInspector]
    public int CurrentQualityLevel { get; private set; }


    // Use this for initialization
    private void Start()
    {
        _minThreshold = ThresholdFps;

        if (ForceBestQualityOnStart)
        {
            QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1);
            CurrentQualityLevel = QualitySettings.GetQualityLevel();
        }
        else
        {
            DetectQuality();
        }
        RestartComponent();

        _nextUpdate = Time.realtimeSinceStartup + 1f / CheckPerSecond;
    }

    // Update is called once per frame
    private void Update()
    {
        _frameCount++;
        if (Time.realtimeSinceStartup > _nextUpdate)
        {
            _nextUpdate = Time.realtimeSinceStartup + 1f / CheckPerSecond;

            // This is the frames counted since the last check times checks per second. With
            // CheckPerSecond 2, 25 frames in the half-second window give 50 fps.
            CurrentFps = _frameCount * CheckPerSecond;
            _frameCount = 0;

            // After an oscillation raised it, the margin drops by 1 per check back toward the
            // floor set in Start.
            if (ThresholdFps > _minThreshold)
                ThresholdFps--;

            // A level that differs from the one last recorded was set elsewhere. With the flag on,
            // adjustment stops, and nothing in this class clears _isDisabled.
            if (CurrentQualityLevel != QualitySettings.GetQualityLevel())
            {
                CurrentQualityLevel = QualitySettings.GetQualityLevel();
                if (DisableAfterManualQualityChange)
                {
                    _isDisabled = true;
                    return;
                }
            }

            if (_isDisabled)
            {
                _ignoreOneIteration = true;
                return;
            }
            CurrentQualityLevel = QualitySettings.GetQualityLevel();

            // Skips the first evaluated check after start and after each change, whose window may
            // include frames rendered before the change.
            if (_ignoreOneIteration)
            {
                _ignoreOneIteration = false;
                return;
            }

            if (_testIteration)
            {
                _testIteration = false;
                if (CurrentFps < MinAcceptableFps)
                {
                    DecreaseQuality();
                    return;
                }
            }

            if (CurrentFps < MinAcceptableFps)
            {
                DecreaseQuality();
            }
            else if (CurrentFps - ThresholdFps > MinAcceptableFps)
            {
                IncreaseQuality();
            }
        }
    }


    private void DetectQuality()
    {
        int graphicsRate = SystemInfo.graphicsPixelFillrate;
        var shaderLevel = SystemInfo.graphicsShaderLevel;
        var graphicsMemorySize = SystemInfo.graphicsMemorySize;
        var processorCount = SystemInfo.processorCount;
        // A negative fill rate is treated as unknown and replaced by an estimate from shader
        // level. The estimate is multiplied for more processor cores, doubled for 512 MB or more
        // of graphics memory and halved for 128 MB or less.
        if (graphicsRate < 0)
        {
            if (shaderLevel < 10)
                graphicsRate = 1000;
            else if (shaderLevel < 20)
                graphicsRate = 1300;
            else if (shaderLevel < 30)
                graphicsRate = 2000;
            else
                graphicsRate = 3000;

            if (processorCount >= 6)
            {
                graphicsRate *= 3;
            }
            else if (processorCount >= 3)
            {
                graphicsRate *= 2;
            }

            if (graphicsMemorySize >= 512)
            {
                graphicsRate *= 2;
            }
            else if (graphicsMemorySize <= 128)
            {
                graphicsRate /= 2;
            }
        }

        // For 1280x720 with MinAcceptableFps 20 this is (921600 + 120000) * 0.00002 = 20.832. An
        // estimate of 6000 exceeds 30, 80, 130 and 200 times that and first fits under 320 times
        // (6666), so it gets level 4 if that many levels exist.
        var threshold = (Screen.width * Screen.height + 120000) * (MinAcceptableFps / 1e6);
        var thresholds = new float[] {
            5,
            30,
            80,
            130,
            200,
            320
        };
        int targetQualityLevel;
        for (targetQualityLevel = 0; targetQualityLevel < QualitySettings.names.Length - 1; targetQualityLevel++)
            if (graphicsRate <= threshold * thresholds[targetQualityLevel + 1])
                break;

        QualitySettings.SetQualityLevel(targetQualityLevel);
        CurrentQualityLevel = QualitySettings.GetQualityLevel();
    }

    private void RestartComponent()
    {
        ThresholdFps = _minThreshold;
        _maxThreshold = _minThreshold;
        CurrentQualityLevel = QualitySettings.GetQualityLevel();
    }

    private void IncreaseQuality()
    {
        ChangeQuality(1);
    }

    private void DecreaseQuality()
    {
        ChangeQuality(-1);
    }

    private void ChangeQuality(int amount)
    {
        if (amount > 0)
        {
            if (CurrentQualityLevel + amount >= QualitySettings.names.Length)
            {
                return;
            }
        }
        else if (CurrentQualityLevel + amount < 0)
        {
            return;
        }

        // Returning to the level just left marks an oscillation: the upward margin doubles and is
        // held until it decays, and the floor rises by 0.5.
        if (CurrentQualityLevel + amount == _previousQuality)
        {
            _maxThreshold *= 2;
            ThresholdFps = _maxThreshold;
            _minThreshold += 0.5f;
        }
        _previousQuality = CurrentQualityLevel;
        QualitySettings.SetQualityLevel(CurrentQualityLevel + amount);
        CurrentQualityLevel = QualitySettings.GetQualityLevel();
        // After a step up, the next evaluated check steps back down if fps is below the minimum.
        _ignoreOneIteration = true;
        if (amount > 0)
            _testIteration = true;
        OnQualityChanged();
    }

    /// <summary>
    /// Hook for subclasses, called after each automatic level change.
    /// </summary>
    protected virtual void OnQualityChanged()
    {
    }


}

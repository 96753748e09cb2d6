/*
 * Applies setting changes while alive: it compares each changed setting's name with the names
 * extracted from the settings interface, then mutes the audio source or enables or disables the
 * music, skipping missing references.
 */
using Assets.scripts;
using Assets.scripts.Kernel.Common;
using UnityEngine;

public class SettingsController : JigsawBehaviour
{
    public AudioSource AudioSource;
    public MusicManager MusicManager;

    protected override void OnAwake()
    {
        base.OnAwake();
        GameSettings.Instance.Changed += OnSettingsChanged;
    }

    /// <summary>
    /// Unsubscribing keeps the settings singleton from calling into a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        GameSettings.Instance.Changed -= OnSettingsChanged;
    }

    private void OnSettingsChanged(object sender, GameSettings.ChangedEventArgs args)
    {
        // Only one setting is handled per event.
        if (args.SettingName == NameExtractor.Extract<IGameSettings>(gs => gs.PlaySounds) && AudioSource != null)
        {
            AudioSource.mute = !GameSettings.Instance.PlaySounds;
        }
        else if (args.SettingName == NameExtractor.Extract<IGameSettings>(gs => gs.PlaysMusic) && MusicManager != null)
        {
            if (GameSettings.Instance.PlaysMusic)
            {
                MusicManager.Enable();
            }
            else
            {
                MusicManager.Disable();
            }
        }
    }
}

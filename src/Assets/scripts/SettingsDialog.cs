/*
 * Mirrors the music and sound settings in two toggles: Start copies the stored values in, and each
 * change handler writes the toggle's current state back, not its parameter.
 */
using Assets.scripts.Kernel.Common;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.scripts
{
    public class SettingsDialog : JigsawBehaviour
    {
        public Toggle MusicToggle;
        public Toggle SoundToggle;


        private void Start()
        {
            MusicToggle.isOn = GameSettings.Instance.PlaysMusic;
            SoundToggle.isOn = GameSettings.Instance.PlaySounds;
        }

        public void MusicValueChanged(bool value)
        {
            GameSettings.Instance.PlaysMusic = MusicToggle.isOn;
        }

        public void SoundValueChanged(bool value)
        {
            GameSettings.Instance.PlaySounds = SoundToggle.isOn;
        }
    }
}

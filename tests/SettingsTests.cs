/*
 * These tests drive the settings, both through a SettingsDialog and through GameSettings directly.
 * The dialog's music and sound toggles must pause and resume a MusicPlayer and mute a sound
 * source. Each change must raise the matching event. The values must still be read back after
 * Fresh.ForgetSingletons, including the installation id, ad and hint flags and the signed-in user.
 */
using System;
using Assets.scripts;
using Assets.scripts.Kernel.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Puzzle.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsDialogTogglesChangeSavedSettingsAndPlayback()
        {
            // Each test runs inside its own Fresh scope, and that scope is disposed when the test
            // ends.
            using (new Fresh())
            {
                // These locals are assigned inside the Build lambda, so they stay null until
                // Player.Build has run it.
                SettingsDialog dialog = null;
                AudioSource sounds = null;
                MusicPlayer player = null;
                Player.Build(() =>
                {
                    player = Fresh.Add<MusicPlayer>("Music");
                    var track = Fresh.Add<AudioSource>("Track", player.transform);
                    // AudioClip.Create takes the length in samples, so 44100 * 60 at 44100 Hz in
                    // one channel gives a 60-second mono clip that the player can actually play.
                    track.clip = AudioClip.Create("theme", 44100 * 60, 1, 44100, false);
                    player.AudioSources = new[] { new MusicPlayer.AudioSourceSilo { Source = track } };

                    var controller = Fresh.Add<SettingsController>("Settings");
                    controller.MusicManager = controller.gameObject.AddComponent<MusicManager>();
                    controller.AudioSource = sounds = controller.gameObject.AddComponent<AudioSource>();

                    dialog = Fresh.Add<SettingsDialog>("SettingsDialog");
                    dialog.MusicToggle = Fresh.Add<Toggle>("MusicToggle", dialog.transform);
                    dialog.SoundToggle = Fresh.Add<Toggle>("SoundToggle", dialog.transform);
                    // The listeners are persistent and bound by method name, so assigning isOn
                    // later reaches the dialog's handlers without any further wiring.
                    dialog.MusicToggle.onValueChanged.AddPersistentListener(dialog, "MusicValueChanged");
                    dialog.SoundToggle.onValueChanged.AddPersistentListener(dialog, "SoundValueChanged");
                });
                // One step lets the components start, after which both toggles read on and the
                // music plays; this is the baseline the changes below are checked against.
                Player.Step();

                Assert.True(dialog.MusicToggle.isOn);
                Assert.True(dialog.SoundToggle.isOn);
                Assert.Equal(MusicPlayer.State.Playing, player.CurrentState);

                // No step is taken after these assignments, so the pause and the mute must both
                // happen synchronously inside the toggle callbacks.
                dialog.MusicToggle.isOn = false;
                dialog.SoundToggle.isOn = false;
                Assert.Equal(MusicPlayer.State.Pausing, player.CurrentState);
                Assert.False(player.AudioSources[0].Source.isPlaying);
                Assert.True(sounds.mute);

                dialog.MusicToggle.isOn = true;
                Assert.Equal(MusicPlayer.State.Playing, player.CurrentState);

                // The values asserted next are read through GameSettings.Instance after the
                // singletons are forgotten. Music is expected on because it was switched back on
                // last, and sound is expected off.
                Fresh.ForgetSingletons();
                Assert.True(GameSettings.Instance.PlaysMusic);
                Assert.False(GameSettings.Instance.PlaySounds);
            }
        }

        [Fact]
        public void SettingsFileKeepsInstallationIdAndHints()
        {
            using (new Fresh())
            {
                // The id is captured before forgetting, so the later comparison shows the same id
                // comes back rather than a newly made one.
                var installationId = GameSettings.Instance.InstallationId;
                Assert.True(GameSettings.Instance.DisplaysAds);
                Assert.True(GameSettings.Instance.DisplayHints.DisplayMoveHintForGameplay);
                string changed = null;
                // Only the name from the most recent Changed event is kept, so each assertion
                // checks the change just made.
                GameSettings.Instance.Changed += (sender, args) => changed = args.SettingName;

                GameSettings.Instance.DisplayHints.DisplayZoomHintForGameplay = false;
                // A nested hint flag reports its bare property name, not a dotted path.
                Assert.Equal("DisplayZoomHintForGameplay", changed);
                GameSettings.Instance.DisplaysAds = false;
                // The expected name is taken from the property expression, so it follows the
                // property if the property is renamed.
                Assert.Equal(NameExtractor.Extract<IGameSettings>(gs => gs.DisplaysAds), changed);

                Fresh.ForgetSingletons();
                Assert.NotNull(installationId);
                Assert.Equal(installationId, GameSettings.Instance.InstallationId);
                Assert.False(GameSettings.Instance.DisplayHints.DisplayZoomHintForGameplay);
                // The photo editor zoom hint stays true, which shows the two zoom hints are stored
                // separately.
                Assert.True(GameSettings.Instance.DisplayHints.DisplayZoomHintForPhotoEditor);
                Assert.False(GameSettings.Instance.DisplaysAds);
            }
        }

        [Fact]
        public void NewUserRaisesAuthenticationChangedAndIsKept()
        {
            using (new Fresh())
            {
                User signedIn = null;
                GameSettings.Instance.AuthenticationChanged += (sender, args) => signedIn = args.AuthenticatedUser;

                // Assigning User raises AuthenticationChanged before the setter returns, with the
                // new user as AuthenticatedUser.
                GameSettings.Instance.User = new User { UserId = 7, FirstName = "Ann", SocialType = SocialType.Twitter };

                Assert.Equal("Ann", signedIn.FirstName);
                Fresh.ForgetSingletons();
                Assert.Equal(7, GameSettings.Instance.User.UserId);
                Assert.Equal(SocialType.Twitter, GameSettings.Instance.User.SocialType);
            }
        }
    }
}

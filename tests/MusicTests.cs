/*
 * Plays a looping MusicPlayer of two short tracks in 0.1 s frames and checks its fade-in, its
 * crossover and its return to the first track. At every frame, each track's volume must stay
 * within 0 to 0.7.
 */
using Assets.scripts;
using UnityEngine;
using Xunit;

namespace Puzzle.Tests
{
    public class MusicTests
    {
        [Fact]
        public void MusicPlayerFadesCrossesOverAndLoopsBackToTheFirstTrack()
        {
            using (new Fresh())
            {
                MusicPlayer player = null;
                Player.Build(() =>
                {
                    player = Fresh.Add<MusicPlayer>("Music");
                    player.IsLooped = true;
                    player.AudioSources = new[] { Track(player, "first"), Track(player, "second") };
                });
                var first = player.AudioSources[0].Source;
                var second = player.AudioSources[1].Source;
                Player.FrameTime = 0.1f;

                player.Play();
                // Past 0.25 s of its 0.45 s fade-in, the first track is still partway up and the
                // second has not started.
                Frames(player, () => first.time > 0.25f);
                Assert.InRange(first.volume, 0.01f, 0.69f);
                Assert.False(second.isPlaying);

                // The second track starts while the first still plays, then the first stops, and
                // the loop starts the first again while the second plays.
                Assert.True(Frames(player, () => second.isPlaying));
                Assert.True(first.isPlaying);
                Assert.True(Frames(player, () => !first.isPlaying));
                Assert.True(Frames(player, () => first.isPlaying));
                Assert.True(second.isPlaying);
            }
        }

        /// <summary>Tracks of 1.45 s with their fade edges between the 0.1 s frames.</summary>
        private static MusicPlayer.AudioSourceSilo Track(MusicPlayer player, string name)
        {
            var source = Fresh.Add<AudioSource>(name, player.transform);
            // 63945 samples at 44100 Hz last 1.45 s, so the 0.3 s fade-out starts at 1.15 s,
            // between the frames at 1.1 s and 1.2 s.
            source.clip = AudioClip.Create(name, 63945, 1, 44100, false);
            source.volume = 0;
            return new MusicPlayer.AudioSourceSilo { Source = source, FadeInTimeInSeconds = 0.45f, FadeOutTimeInSeconds = 0.3f };
        }

        /// <summary>Frames in real time until the condition holds; no playing track leaves 0..0.7 meanwhile.</summary>
        private static bool Frames(MusicPlayer player, System.Func<bool> condition)
        {
            // Runs at most 30 frames, 3 s of play, then returns the condition's last value.
            for (var i = 0; i < 30 && !condition(); i++)
            {
                Player.Wait(Player.FrameTime);
                foreach (var silo in player.AudioSources)
                {
                    Assert.InRange(silo.Source.volume, 0f, 0.7f);
                }
            }
            return condition();
        }
    }
}

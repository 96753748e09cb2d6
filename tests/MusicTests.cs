using System.Threading;
using Assets.scripts;
using UnityEngine;
using Xunit;

namespace Puzzle.Tests
{
    public class MusicTests
    {
        [Fact]
        public void MusicPlayerFadesInAndMovesThroughItsTracks()
        {
            using (new Fresh())
            {
                MusicPlayer player = null;
                Player.Build(() =>
                {
                    player = Fresh.Add<MusicPlayer>("Music");
                    player.AudioSources = new[] { Track(player, "first"), Track(player, "second") };
                });
                var first = player.AudioSources[0].Source;
                var second = player.AudioSources[1].Source;
                Player.FrameTime = 0.02f;

                player.Play();
                Frames(8);
                Assert.Equal(MusicPlayer.State.Playing, player.CurrentState);
                Assert.True(first.isPlaying);
                Assert.InRange(first.volume, 0.01f, 0.69f);
                Assert.False(second.isPlaying);

                Assert.True(FramesUntil(() => second.isPlaying));
                Assert.True(first.isPlaying);

                Assert.True(FramesUntil(() => player.CurrentState == MusicPlayer.State.Stopping));
                Assert.False(first.isPlaying);
                Assert.False(second.isPlaying);
            }
        }

        private static MusicPlayer.AudioSourceSilo Track(MusicPlayer player, string name)
        {
            var source = Fresh.Add<AudioSource>(name, player.transform);
            source.clip = AudioClip.Create(name, 66150, 1, 44100, false);
            return new MusicPlayer.AudioSourceSilo { Source = source, FadeInTimeInSeconds = 1f, FadeOutTimeInSeconds = 0.3f };
        }

        private static void Frames(int count)
        {
            for (var i = 0; i < count; i++)
            {
                Thread.Sleep(20);
                Player.Step();
            }
        }

        private static bool FramesUntil(System.Func<bool> condition)
        {
            for (var i = 0; i < 300 && !condition(); i++)
            {
                Frames(1);
            }
            return condition();
        }
    }
}

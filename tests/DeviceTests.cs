/*
 * Checks the device helpers: a quality level chosen from device figures and lowered on slow
 * frames, a camera viewport fitted to a fixed aspect, the application frame rate, and the opacity
 * animation events on the ad-free button's image.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Puzzle.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void AutoQualityChooserPicksLevelFromDeviceAndStepsDownOnSlowFrames()
        {
            using (new Fresh())
            {
                SystemInfo.graphicsShaderLevel = 20;
                SystemInfo.processorCount = 4;
                SystemInfo.graphicsMemorySize = 256;
                var chooser = Fresh.Add<AutoQualityChooser>("Quality");
                Player.Step();
                Assert.Equal("Good", chooser.CurrentQualityName);

                // Frames of 0.1 s give 10 fps; after 2.5 s the measured rate is below the
                // chooser's minimum and the quality level has dropped to 2.
                Player.FrameTime = 0.1f;
                Player.Wait(2.5f);

                Assert.True(chooser.CurrentFps < chooser.MinAcceptableFps);
                Assert.Equal(2, QualitySettings.GetQualityLevel());
            }
        }

        [Fact]
        public void CameraAdaptorLetterboxesAndPillarboxesToItsAspect()
        {
            using (new Fresh())
            {
                Player.SetScreen(1280, 800);
                var camera = Fresh.Add<Camera>("Camera");
                camera.gameObject.AddComponent<CameraAdaptor>();
                Player.Step();
                // A 1280x800 screen is taller than the target aspect, so a viewport 0.9 high with
                // 0.05 above and below shows 1280/720 ≈ 1.778, i.e. 16:9.
                Assert.Equal(0.05f, camera.rect.y, 3);
                Assert.Equal(0.9f, camera.rect.height, 3);
                Assert.Equal(1f, camera.rect.width, 3);

                Player.SetScreen(2400, 1200);
                var wide = Fresh.Add<Camera>("Wide");
                wide.gameObject.AddComponent<CameraAdaptor>();
                Player.Step();
                // A 2400x1200 screen is wider, and 0.8889 of 2400 over 1200 again gives 1.778,
                // leaving (1 − 0.8889)/2 ≈ 0.0556 at each side.
                Assert.Equal(0.0556f, wide.rect.x, 3);
                Assert.Equal(0.8889f, wide.rect.width, 3);
                Assert.Equal(1f, wide.rect.height, 3);
            }
        }

        [Fact]
        public void TargetFramerateSetsTheApplicationsRate()
        {
            using (new Fresh())
            {
                Fresh.Add<TargetFramerate>("Framerate").FrameRate = 30;
                Player.Step();
                Assert.Equal(30, Application.targetFrameRate);
            }
        }

        [Fact]
        public void DiffButtonAnimationEventsSetTheImageAlpha()
        {
            using (new Fresh())
            using (new Service())
            {
                Play.StartMain();
                Play.AsGuest();
                var image = Example.Screens.Get<Image>("AdFreeButton");
                foreach (var alpha in new[] { 100, 90, 80, 70, 60, 50, 40, 30, 20, 10, 0 })
                {
                    // Each message OpacityN sets the image's alpha to N/100.
                    image.gameObject.SendMessage("Opacity" + alpha);
                    Assert.Equal(alpha / 100f, image.color.a);
                }
            }
        }
    }
}

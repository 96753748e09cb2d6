/*
 * Feeds generated photos through the own-photo flow. Quarters writes a four-coloured image and
 * puts its path in PUZZLE_GALLERY_IMAGE, and the add button opens the edit dialog on it. The tests
 * then scale, drag, turn, save or play the photo and check its size on screen, the saved crop and
 * its colours. Other tests seed saved photos, a saved game and statistics on disk and check the
 * own gallery list and deletion, or a pick that fails.
 */
using System;
using System.IO;
using System.Linq;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.OwnGallery;
using Assets.scripts.Kernel.Puzzles;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Puzzle.Tests
{
    public class OwnPhotoTests
    {
        private static readonly Color Red = new Color(1, 0, 0);
        private static readonly Color Green = new Color(0, 1, 0);
        private static readonly Color Blue = new Color(0, 0, 1);
        private static readonly Color Yellow = new Color(1, 1, 0);

        /// <summary>A photo whose quarters are red, green (bottom) and blue, yellow (top).</summary>
        private static string Quarters(string name, int width, int height)
        {
            var texture = new Texture2D(width, height);
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    texture.SetPixel(x, y, y < height / 2 ? (x < width / 2 ? Red : Green) : (x < width / 2 ? Blue : Yellow));
                }
            }
            var path = Path.Combine(Application.persistentDataPath, name);
            // The name's extension picks the format; JPEG at quality 95 shifts colours slightly,
            // which AssertColor allows for.
            File.WriteAllBytes(path, name.EndsWith(".png") ? texture.EncodeToPNG() : texture.EncodeToJPG(95));
            Environment.SetEnvironmentVariable("PUZZLE_GALLERY_IMAGE", path);
            return path;
        }

        private static void AssertColor(Color expected, Color actual)
        {
            // Compares only red, green and blue: their absolute differences must add up to less
            // than 0.1, so (0.97, 0.02, 0) still counts as red.
            Assert.True(Math.Abs(expected.r - actual.r) + Math.Abs(expected.g - actual.g) + Math.Abs(expected.b - actual.b) < 0.1f, expected + " != " + actual);
        }

        [Fact]
        public void PickedPhotoIsFramedMovedAndCroppedToTheFrame()
        {
            using (new Fresh())
            {
                Quarters("wide.png", 600, 240);
                Play.StartMain();
                Play.AsGuest();
                Play.Click("MainView/AddPuzzleButton");
                Assert.False(Play.Shown("LoadingIndicator"));
                var photo = Screens.Get<RawImage>("EditDialog/Photo").rectTransform;
                // The 600x240 photo is doubled to fill the 480-high frame, giving 1200x480.
                Assert.Equal(new Vector2(1200, 480), photo.rect.size);

                for (var i = 0; i < 20; i++)
                {
                    Play.Click("DesktopScaleDownButton");
                }
                // Scaling down stops while the photo still covers 800x480, and one step up lifts
                // it above 480 high.
                Assert.True(photo.rect.width >= 800 && photo.rect.height >= 480);
                Play.Click("DesktopScaleUpButton");
                Assert.True(photo.rect.height > 480);
                // Two fingers 200 apart spreading to 260 apart widen the photo; lifting them ends
                // the pinch before scaling down brings it back to 480 high.
                Player.Touch(new Touch(0, TouchPhase.Began, 500, 400), new Touch(1, TouchPhase.Began, 700, 400));
                Player.Step();
                var before = photo.rect.width;
                Player.Touch(new Touch(0, TouchPhase.Moved, 470, 400), new Touch(1, TouchPhase.Moved, 730, 400));
                Player.Step();
                Assert.True(photo.rect.width > before);
                Player.Touch(new Touch(0, TouchPhase.Ended, 470, 400), new Touch(1, TouchPhase.Ended, 730, 400));
                Player.Step();
                for (var i = 0; i < 20; i++)
                {
                    Play.Click("DesktopScaleDownButton");
                }
                Assert.Equal(480, photo.rect.height);

                // A one-finger drag from x 300 to 1000 pulls the photo past x 200 while the finger
                // is held, and on release it returns to 200.
                Player.Touch(new Touch(0, TouchPhase.Began, 300, 300));
                Player.Step();
                for (var x = 320; x <= 1000; x += 20)
                {
                    Player.Touch(new Touch(0, TouchPhase.Moved, x, 300));
                    Player.Step();
                }
                Assert.True(photo.position.x > 200);
                Player.Touch(new Touch(0, TouchPhase.Ended, 1000, 300));
                Player.Step();
                Assert.Equal(200, photo.position.x, 1);

                Play.Click("EditDialog/SaveButton");
                Assert.False(Play.Shown("EditDialog"));
                // Saving closes the dialog and stores a single PNG cropped to 800x480, whose
                // corners lie in the red, blue, green and yellow quarters.
                var saved = OwnPuzzleManager.LoadAllLocalImageData().Single();
                Assert.EndsWith(".png", saved.FileName);
                var cropped = saved.FilePath.LoadTexture();
                Assert.Equal(800, cropped.width);
                Assert.Equal(480, cropped.height);
                AssertColor(Red, cropped.GetPixel(10, 10));
                AssertColor(Blue, cropped.GetPixel(10, 470));
                AssertColor(Green, cropped.GetPixel(790, 10));
                AssertColor(Yellow, cropped.GetPixel(790, 470));

                // After 0.3 s, the main view's own-puzzle picture and the gallery's first cell
                // show the 800-wide crop.
                Player.Wait(0.3f);
                Assert.Equal(800, Screens.Get<RawImage>("OwnPuzzleRepresentativeImage").texture.width);
                Play.Click("MyGalleryButton");
                Assert.Equal(800, Screens.Get<RawImage>("OwnPuzzleView/Scroll/Content/Grid/0/Picture").texture.width);
            }
        }

        [Fact]
        public void WidePhotoLargerThanTheFrameCoversIt()
        {
            using (new Fresh())
            {
                Quarters("wider.png", 1000, 500);
                Play.StartMain();
                Play.AsGuest();
                Play.Click("MainView/AddPuzzleButton");
                // A 1000x500 photo is scaled by 0.96 to 960x480 to fit the frame height, and
                // saving still crops it to 800x480.
                Assert.Equal(new Vector2(960, 480), Screens.Get<RawImage>("EditDialog/Photo").rectTransform.rect.size);
                Play.Click("EditDialog/SaveButton");
                var cropped = OwnPuzzleManager.LoadAllLocalImageData().Single().FilePath.LoadTexture();
                Assert.Equal(new Vector2(800, 480), new Vector2(cropped.width, cropped.height));
            }
        }

        [Fact]
        public void PortraitPhotoIsTurnedAndPlayedAtOnce()
        {
            using (new Fresh())
            {
                Quarters("tall.jpg", 240, 400);
                Play.StartMain();
                Play.AsGuest();
                Play.Click("MainView/AddPuzzleButton");
                // The same texture object is read again after the click, so turning changes it in
                // place: it is shown 400 wide, then back at 240 wide with red at the bottom left.
                var texture = (Texture2D)Screens.Get<RawImage>("EditDialog/Photo").texture;
                Assert.Equal(400, texture.width);
                AssertColor(Blue, texture.GetPixel(5, 5));
                Play.Click("RotateButton");
                Assert.Equal(240, texture.width);
                AssertColor(Red, texture.GetPixel(5, 5));

                // Playing works without a save click: after 0.5 s the setup dialog is up with a
                // 15-piece puzzle, and the photo is kept as JPEG.
                Play.Click("EditDialog/PlayButton");
                Player.Wait(0.5f);
                Assert.True(Play.Shown("SetupDialog"));
                Assert.Equal(15, Play.Puzzle.Pieces.Length);
                Assert.EndsWith(".jpg", OwnPuzzleManager.LoadAllLocalImageData().Single().FileName);
            }
        }

        [Fact]
        public void OwnPhotoListShowsSavesAndBadgesAndDeletesAPhotoWithItsGame()
        {
            using (new Fresh())
            {
                // Two photos are saved, and only the first gets a saved 2x2 game and a 24-piece
                // result in user 3's statistics file.
                var kept = OwnPuzzleManager.Instance.SaveOwnImage(File.ReadAllBytes(Play.Photo("a.jpg")), PickedImageResult.GraphicFileMime.Jpg);
                OwnPuzzleManager.Instance.SaveOwnImage(File.ReadAllBytes(Play.Photo("b.jpg")), PickedImageResult.GraphicFileMime.Jpg);
                var game = Play.NewGame(kept.FilePath, 2, 2, false);
                game.Save();
                GameSettings.Instance.User = new User { UserId = 3, FirstName = "Ann" };
                File.WriteAllText(Assets.scripts.Kernel.Persistence.LocalRepositoryPath.GetStatDataFilePathByUserId(3),
                    "[{\"PackId\":null,\"PhotoStatisticList\":[{\"LocalFileName\":\"" + kept.FileName + "\",\"NumberOfPieces\":24,\"SolvedWithRotation\":true}]}]");

                Play.StartMain();
                Play.Click("PlayButton");
                Player.Wait(0.3f);
                Play.Click("MyGalleryButton");
                Player.Wait(0.3f);
                // Cells are named by index, so after the first photo is deleted, Grid/0 is gone
                // while Grid/1 remains until Done hides its delete button.
                Assert.True(Play.Shown("Grid/0/SaveGameIndicator"));
                Assert.False(Play.Shown("Grid/1/SaveGameIndicator"));
                Assert.Equal("24", Play.Text("Grid/0/Badge/HorizontalLayout/PieceNumber"));
                Assert.False(Play.Shown("Grid/1/Badge"));

                Play.Click("EditButton");
                Assert.True(Play.Shown("Grid/0/Delete") && Play.Shown("Grid/1/Delete"));
                Play.Click("Grid/0/Delete");
                Play.Click("OwnPhotoDeleteDialog/DeleteButton");
                // Deleting removes both the photo file and the game saved for it.
                Assert.False(File.Exists(kept.FilePath));
                Assert.Null(PuzzleGame.LoadByLocalImagePath(kept.FilePath));
                Assert.False(Play.Shown("Grid/0"));
                Play.Click("DoneButton");
                Assert.False(Play.Shown("Grid/1/Delete"));
            }
        }

        [Fact]
        public void FailedPickClosesTheLoadingIndicatorAndTellsThePlayer()
        {
            using (new Fresh())
            {
                Play.StartMain();
                Play.AsGuest();
                var output = new StringWriter();
                var console = Console.Out;
                // Console output is captured only around the click and restored in finally, so the
                // message the game writes there can be searched afterwards.
                Console.SetOut(output);
                try
                {
                    Play.Click("MainView/AddPuzzleButton");
                }
                finally
                {
                    Console.SetOut(console);
                }
                // The failed pick leaves neither the loading indicator nor the edit dialog open.
                Assert.False(Play.Shown("LoadingIndicator"));
                Assert.False(Play.Shown("EditDialog"));
                Assert.Contains("AndroidMessage: Info: Sorry, photo cannot be loaded", output.ToString());
            }
        }
    }
}

/*
 * Drives the Main scene the way a player does and checks what each view shows. Most tests first
 * reach the home view through Play.StartMain and Play.AsGuest, with a local service running in a
 * Service block. The tests then click paths that Screens resolves. Social sign-in is steered by
 * the PUZZLE_SOCIAL_PROFILE variable, which is set just around the sign-in click and cleared in a
 * finally block, so a failing wait cannot carry it into later tests.
 */
using System;
using System.IO;
using System.Linq;
using Assets.scripts;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.OwnGallery;
using Assets.scripts.Kernel.Social;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Puzzle.Tests
{
    public class ScreenTests
    {
        [Fact]
        public void GuestStartWaitsForTheBlockingWorksThenShowsTheHomeView()
        {
            using (new Fresh())
            using (new Service())
            {
                // This test loads Main itself instead of calling Play.StartMain, so it can watch
                // the start before the blocking works have finished.
                Scenes.Register();
                Player.LoadScene("Main");
                Player.Step();
                // Player.Click is called here instead of Play.Click, so no frames pass and the
                // loading state is still in place for the next two asserts.
                Assert.True(Player.Click(Screens.Get<Button>("PlayAsGuestButton")));
                Assert.True(Player.Click(Screens.Get<Button>("GuestButton")));
                Assert.True(Play.Shown("LoadingIndicator"));
                Assert.False(BlockingWorkStateManager.Instance.IsAllWorksFinished());

                // Frames are stepped until the home view appears; by then the loading indicator
                // and the start view have to be gone.
                Assert.True(Player.StepUntil(() => Play.Shown("MainView")));
                Assert.False(Play.Shown("LoadingIndicator"));
                Assert.False(Play.Shown("StartView"));
                Assert.Equal("PUZZLES", Play.Text("StatusBar/Title/TitleText"));
            }
        }

        [Fact]
        public void FacebookSignInRegistersTheUserAndShowsTheName()
        {
            using (new Fresh())
            using (new Service())
            {
                Play.StartMain();
                // With no profile set, sign-in still reaches the home view but leaves no user.
                Play.Click("PlayFacebookButtton");
                Assert.True(Player.StepUntil(() => Play.Shown("MainView")));
                Assert.Null(GameSettings.Instance.User);
                // Escape returns to the start view so the button can be clicked again with a
                // profile set.
                Player.PressKey(KeyCode.Escape);
                Player.Step(2);
                // The profile is given as id, first name, last name.
                Environment.SetEnvironmentVariable("PUZZLE_SOCIAL_PROFILE", "fb-77,Ann,Smith");
                try
                {
                    Play.Click("PlayFacebookButtton");
                    Play.Until(() => Play.Shown("MainView") && GameSettings.Instance.User != null);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("PUZZLE_SOCIAL_PROFILE", null);
                }
                var user = GameSettings.Instance.User;
                // The first registered user gets id 1; only the first name is shown in the login
                // text.
                Assert.Equal(1, user.UserId);
                Assert.Equal("fb-77", user.SocialId);
                Assert.Equal("Ann", Play.Text("LoginText"));
                Assert.Equal(50, Screens.Get<RawImage>("NavigationBar/Avatar").texture.width);
                Assert.True(Play.Shown("AvatarFrame"));

                GameSettings.Instance.User = null;
                // Clearing the user turns the label back to "Login" with no frame stepped in
                // between.
                Assert.Equal("Login", Play.Text("LoginText"));
                Play.Click("SocialButton");
                Assert.True(Play.Shown("SocialDialog"));
            }
        }

        [Fact]
        public void HomeTilesShowPackInProgressAndOwnPhotoPictures()
        {
            using (new Fresh())
            using (new Service())
            {
                // Both the own photo (90 wide) and a saved 5x3 game of pack photo 2 exist before
                // Main loads, so each home tile has a picture to show.
                OwnPuzzleManager.Instance.SaveOwnImage(File.ReadAllBytes(Play.Photo("own.jpg", 90, 60)), PickedImageResult.GraphicFileMime.Jpg);
                var saved = Assets.scripts.Kernel.Puzzles.PuzzleGame.CreateDefault(2);
                saved.Settings.Size = new Vector2(5, 3);
                saved.Save();

                Play.StartMain();
                Play.AsGuest();
                // The tile pictures load over time, so the test waits until all three textures are
                // set.
                Play.Until(() => new[] { "PhotoPacksRepresentativeImage", "InProgressRepresentativeImage", "OwnPuzzleRepresentativeImage" }
                    .All(tile => Screens.Get<RawImage>(tile).texture != null));
                Assert.Equal(75, Screens.Get<RawImage>("PhotoPacksRepresentativeImage").texture.width);
                Assert.Equal(75, Screens.Get<RawImage>("InProgressRepresentativeImage").texture.width);
                // The own photo tile shows the photo at its own width of 90, while the other two
                // show 75-wide pictures.
                Assert.Equal(90, Screens.Get<RawImage>("OwnPuzzleRepresentativeImage").texture.width);
                Assert.Equal("SingleFrame", Screens.Get<Image>("InProgressFrame").sprite.name);
            }
        }

        [Fact]
        public void PackListShowsCutTitlesAndTheDiscountBadge()
        {
            using (new Fresh())
            using (new Service())
            {
                Play.StartMain();
                Play.AsGuest();
                Play.Click("AllPacks");
                // A title too long for its tile is cut and ends in "..."; a title that fits is
                // shown whole.
                Assert.Equal("Mountain Lakes...", Play.Text("Grid/0/Pack/PackTitle/PackTitleText"));
                Assert.Equal("Waterside", Play.Text("Grid/1/Pack/PackTitle/PackTitleText"));
                // Only the discounted pack has an offer badge, written on two lines.
                Assert.False(Play.Shown("Grid/0/Pack/Offer"));
                Assert.Equal("25%\nOFF", Play.Text("Grid/1/Pack/Offer/OfferTitle"));
            }
        }

        [Fact]
        public void PremiumPackShowsPriceAndOfferAndCannotBeBought()
        {
            using (new Fresh())
            using (new Service())
            {
                Play.StartMain();
                Play.AsGuest();
                Play.Click("AllPacks");
                // The second pack is the discounted premium one.
                Play.Click("Grid/1/Pack");
                Assert.Equal("Waterside", Play.Text("StatusBar/Title/TitleText"));
                Assert.Equal("2 PHOTOS", Play.Text("PhotoCount"));
                Assert.Equal("$2.99", Play.Text("PriceText"));
                // The old price is shown with its currency code, while the current price uses a
                // currency sign.
                Assert.Equal("3.99 USD", Play.Text("OldPricePannel/OldPrice"));
                Assert.Equal("*SAVE 25% (ONLY 3 DAYS LEFT)", Play.Text("DiscountInfo"));

                Play.Click("BuyButton");
                Assert.True(Play.Shown("PremiumPackStatus"));
                // Tapping a photo of the unbought pack opens no setup dialog.
                Play.Click("DetailView/Scroll/Content/Grid/0");
                Assert.False(Play.Shown("SetupDialog"));
            }
        }

        [Fact]
        public void EscapeWalksBackToTheStartViewAndThenQuits()
        {
            using (new Fresh())
            using (new Service())
            {
                Play.StartMain();
                Play.AsGuest();
                Play.Click("AllPacks");
                Play.Click("Grid/0/Pack");
                // Each Escape goes back one view, and two frames are stepped before checking which
                // view is shown.
                foreach (var view in new[] { "PackView", "MainView", "StartView" })
                {
                    Player.PressKey(KeyCode.Escape);
                    Player.Step(2);
                    Assert.True(Play.Shown(view), view);
                }
                // The start view has no navigation bar, and until now no quit has been asked for.
                Assert.False(Play.Shown("NavigationBar"));
                Assert.False(Player.QuitRequested);
                // Escape on the start view asks the player to quit.
                Player.PressKey(KeyCode.Escape);
                Player.Step();
                Assert.True(Player.QuitRequested);
            }
        }

        [Fact]
        public void RatingDialogYesOpensTheStorePageAndMarksTheAppRated()
        {
            using (new Fresh())
            using (new Service())
            {
                Play.StartMain();
                Play.AsGuest();
                // The rating dialog is opened by its action directly instead of through the game's
                // own trigger.
                new ShowRatingDialogAction().Act();
                Player.Step();
                Play.Click("RatingDialog/YesButton");
                // Yes opens the app's store page, marks the app as rated and closes the dialog.
                Assert.Contains("https://play.google.com/store/apps/details?id=com.meltazo.puzzle", Player.OpenedUrls);
                Assert.True(GameSettings.Instance.AppRated);
                Assert.False(Play.Shown("RatingDialog"));
            }
        }

        [Fact]
        public void TwitterButtonSignsInAndShowsTheName()
        {
            using (new Fresh())
            using (new Service())
            {
                Play.StartMain();
                Play.AsGuest();
                Play.Click("SocialButton");
                Environment.SetEnvironmentVariable("PUZZLE_SOCIAL_PROFILE", "tw-5,Bo,Lee");
                try
                {
                    Play.Click("TwitterButton");
                    // The social dialog closes as soon as the button is clicked, before the
                    // sign-in finishes.
                    Assert.False(Play.Shown("SocialDialog"));
                    Play.Until(() => GameSettings.Instance.User != null);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("PUZZLE_SOCIAL_PROFILE", null);
                }
                // One more frame lets the login text catch up with the new user.
                Player.Step();
                // Unlike the home view sign-in test, this text shows both first and last name.
                Assert.Equal("Bo Lee", Play.Text("LoginText"));
                Assert.Equal(SocialType.Twitter, GameSettings.Instance.User.SocialType);
                Assert.Equal(1, GameSettings.Instance.User.UserId);
            }
        }
    }
}

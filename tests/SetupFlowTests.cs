/*
 * These tests follow the puzzle setup flow from the Main scene against a running Service. The
 * first goes from a pack photo through piece-count changes, a cancelled dialog, a rotated game and
 * a solve, then to the saved statistics and the rating dialog. The others save a 2x2 game first,
 * then check that the in-progress tile and the resume dialog show it and restore its pieces. A
 * single tap on the tile must start exactly one game. Play, Player and Example.Screens find
 * controls by path and step frames until a condition holds.
 */
using System.IO;
using System.Linq;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Persistence;
using Assets.scripts.Kernel.Puzzles;
using Assets.scripts.Kernel.Stats;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Puzzle.Tests
{
    public class SetupFlowTests
    {
        [Fact]
        public void PackPhotoIsSetUpPlayedSolvedAndCountedThenTheRatingDialogFollows()
        {
            using (new Fresh())
            using (new Service())
            {
                Play.StartMain();
                Play.AsGuest();
                Play.Click("AllPacks");
                Play.Click("Grid/0/Pack");
                Play.Click("Grid/0");
                // Play stays disabled while the pieces are still being built, and becomes enabled
                // once all 15 exist.
                Assert.False(PlayButtonEnabled);
                Play.Until(() => Play.Puzzle.Pieces.Length == 15);
                Assert.Equal("15", Play.Text("PieceNumberText"));
                Assert.True(PlayButtonEnabled);

                // Slider value 2 yields 60 pieces here, and value 1 below yields 15 again.
                Example.Screens.Get<Slider>("PieceNumberSlider").value = 2;
                Play.Until(() => Play.Puzzle.Pieces.Length == 60);
                Assert.Equal("60", Play.Text("PieceNumberText"));

                // Closing the dialog must remove the PuzzleManager and clear the pieces, so the
                // next tap starts from empty.
                Play.Click("SetupDialog/CloseButton");
                Assert.False(Play.Shown("SetupDialog"));
                Assert.Null(Object.FindObjectOfType<PuzzleManager>());
                Assert.Empty(Play.Puzzle.Pieces);

                Play.Click("Grid/0");
                Assert.False(PlayButtonEnabled);
                Play.Until(() => Play.Puzzle.Pieces.Length == 15);
                var rebuilds = 0;
                // The handler is added only after the 15 pieces exist, so it counts just the
                // rebuild caused by the next slider change, which must cancel the current puzzle
                // exactly once.
                Play.Puzzle.Cancelled += (sender, args) => rebuilds++;
                Example.Screens.Get<Slider>("PieceNumberSlider").value = 2;
                Assert.Equal(1, rebuilds);
                Example.Screens.Get<Slider>("PieceNumberSlider").value = 1;
                Play.Until(() => Play.Puzzle.Pieces.Length == 15);
                Example.Screens.Get<Toggle>("RotationToggle").isOn = true;
                Play.Click("SetupDialog/PlayButton");
                Play.Until(() => Player.CurrentScene == "GamePlay" && Play.Puzzle.Pieces.Length == 15);
                // The rotation toggle is set before Play, and the game started from it must carry
                // IsPieceRotated.
                Assert.True(Play.Puzzle.Data.Settings.IsPieceRotated);

                Player.Wait(1.5f);
                Play.SolveAll();
                Assert.True(Play.Shown("CongratsPanel"));
                Assert.StartsWith("00:0", Play.Text("QuickStatsText"));
                // The wait ends only when the raw data file has gone and local stats exist for the
                // guest, whose user id is null. The statistics read next come from that file.
                Assert.True(Player.StepUntil(() => !File.Exists(LocalRepositoryPath.GetRawDataFilePath()) && LocalRepository.IsLocalStatsAvailable(null)));
                var pack = ReadStatistics().Single(s => s.PackId == 1);
                Assert.Equal(15, pack.PhotoStatisticList.Single(p => p.PhotoId == 1).NumberOfPieces);
                // Single() also shows that the pack holds just this one photo.
                Assert.True(pack.PhotoStatisticList.Single().SolvedWithRotation);

                // The count is seeded to 4 so that starting a new game gives 5, which is followed
                // by the rating dialog after a 1.5-second wait.
                GameSettings.Instance.GameSolvedCount = 4;
                Play.Click("PlayNewGameButton");
                Player.Step(2);
                Assert.Equal("Main", Player.CurrentScene);
                Assert.Equal(5, GameSettings.Instance.GameSolvedCount);
                Player.Wait(1.5f);
                Assert.True(Play.Shown("RatingDialog"));
            }
        }

        [Fact]
        public void SavedGameIsShownInProgressAndResumedFromTheDialog()
        {
            using (new Fresh())
            using (new Service())
            {
                var saved = Play.NewGame(null, 2, 2, true, photoId: 1);
                // The pieces are ids 1 to 4 at X = -6 and Y = 4 - 3 * id, so id 2 sits at (-6,
                // -2). Only id 4 is solved and only id 2 has one turn. One solved piece out of
                // four gives the 25% shown below.
                saved.Pieces = Enumerable.Range(1, 4).Select(id => new PuzzleGame.PieceState
                {
                    Id = id, X = -6, Y = 4 - 3 * id, IsSolved = id == 4, Turns = id == 2 ? 1 : 0
                }).ToList();
                // Pieces[3] is id 4, which is moved to (2, -2) so that the solved piece sits apart
                // from the rest.
                saved.Pieces[3].X = 2;
                saved.Pieces[3].Y = -2;
                saved.Save();

                Play.StartMain();
                Play.AsGuest();
                Play.Until(() => Example.Screens.Get<RawImage>("InProgressRepresentativeImage").texture != null);
                Assert.True(Play.Shown("InProgressPuzzles"));
                Assert.True(Play.Shown("InProgressPuzzles/PlayButton"));
                // The thumbnail width of 75 matches the one the thumbnail test in StartTests
                // expects.
                Assert.Equal(75, Example.Screens.Get<RawImage>("InProgressRepresentativeImage").texture.width);

                Play.Click("InProgressPuzzles");
                Assert.Equal("25%", Play.Text("InProgressView/Scroll/Content/Grid/0/Progress"));
                Play.Click("InProgressView/Scroll/Content/Grid/0");
                Assert.Equal("PROGRESS: 25%", Play.Text("ProgressText"));
                Assert.Equal("ROTATION: YES", Play.Text("RotationText"));
                Assert.Equal("PIECES: 4", Play.Text("PieceCountText"));
                Assert.NotEqual(string.Empty, Play.Text("LastSavedTimeText"));

                Play.Click("ResumeDialog/ResumeButton");
                Play.Until(() => Player.CurrentScene == "GamePlay" && Play.Puzzle.Pieces.Length == 4);
                Assert.True(Play.Piece(4).IsSolved);
                Assert.Equal(1, Play.Piece(2).Turns);
                // Resuming must place piece 2 at its saved (-6, -2) and keep its turn and the
                // solved flag of piece 4.
                Assert.Equal(new Vector2(-6, -2), (Vector2)Play.Piece(2).GameObject.transform.localPosition);
            }
        }

        /// <summary>
        /// The check reads Button.enabled, not interactable.
        /// </summary>
        private static bool PlayButtonEnabled
        {
            get { return Example.Screens.Get<Button>("SetupDialog/PlayButton").enabled; }
        }

        [Fact]
        public void OneTapOnTheInProgressTileStartsTheSavedGameOnce()
        {
            using (new Fresh())
            using (new Service())
            {
                var saved = Play.NewGame(null, 2, 2, false, photoId: 1);
                saved.Save();

                Play.StartMain();
                Play.AsGuest();
                // Going to settings and back to puzzles first, then waiting, makes the tap land on
                // a freshly shown tile.
                Play.Click("SettingsButton");
                Play.Click("PuzzlesButton");
                Player.Wait(0.3f);
                Play.Click("InProgressPuzzles/PlayButton");
                Play.Until(() => Player.CurrentScene == "GamePlay" && Play.Puzzle.Pieces.Length == 4);
                // A single PuzzleManager shows the tap started the game only once.
                Assert.Single(Object.FindObjectsOfType<PuzzleManager>());
            }
        }

        private static PackStatistic[] ReadStatistics()
        {
            // The guest's statistics file is read directly as JSON, without going through
            // LocalRepository.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<PackStatistic[]>(File.ReadAllText(LocalRepositoryPath.GetStatDataFilePathByUserId(null)));
        }
    }
}

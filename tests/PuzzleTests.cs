/*
 * Plays whole puzzle games through the real GamePlay scene and checks the results. Each test
 * starts a game with Play.StartGame, which prepares the game and loads the scene. It then moves
 * pieces only through pointer input turned into screen points by Play.OnScreen. Piece places are
 * checked in the puzzle's local plane, where Play.Home puts piece (row r, column c) at ((c-1)*2,
 * -(r-1)*2). Each test runs inside a Fresh block that is disposed when the test ends.
 */
using System;
using System.IO;
using System.Linq;
using Assets.scripts.Kernel.Persistence;
using Assets.scripts.Kernel.Puzzles;
using Assets.scripts.Kernel.Common;
using Example;
using UnityEngine;
using Xunit;

namespace Puzzle.Tests
{
    public class PuzzleTests
    {
        [Fact]
        public void PuzzleIsCutFromTheGameWithTheModelsPieces()
        {
            using (new Fresh())
            {
                // A 5-column, 3-row game of a 120x80 photo; the column count comes first, so Size
                // is (5, 3).
                var game = Play.NewGame(Play.Photo("photo.png"), 5, 3, false);
                game.StartingIdInModel = 1;
                // Without scattering, each piece stays where it is cut, so the positions asserted
                // below are the home places.
                game.Settings.ScatterPieces = false;
                var puzzle = Play.StartGame(game);

                // 5 columns times 3 rows gives 15 pieces.
                Assert.Equal(15, puzzle.Pieces.Length);
                // Names read row_column_kind-id; piece 7 is row 2, column 2, since (2-1)*5+2 = 7,
                // and piece 15 is row 3, column 5.
                Assert.Equal("1_1_TL-1", Play.Piece(1).GameObject.name);
                Assert.Equal("2_2_C-7", Play.Piece(7).GameObject.name);
                Assert.Equal("3_5_BR-15", Play.Piece(15).GameObject.name);
                // The edge pieces are all of rows 1 and 3, plus columns 1 and 5 of row 2 (ids 6
                // and 10); only 7, 8 and 9 are inner pieces.
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 10, 11, 12, 13, 14, 15 }, puzzle.Pieces.Where(p => p.IsEdge).Select(p => p.Id));
                var material = Play.Piece(7).GameObject.GetComponent<Renderer>().material;
                Assert.Equal(120, material.mainTexture.width);
                // Each piece shows a fifth of the width and a third of the height; piece 7 in
                // column 2 is offset by (2-1)/5 = 0.2 across.
                Assert.Equal(new Vector2(0.2f, 1 / 3f), material.mainTextureScale);
                Assert.Equal(new Vector2(0.2f, 1 / 3f), material.mainTextureOffset);
                // Home place of row 2, column 2: ((2-1)*2, -(2-1)*2) = (2, -2).
                Assert.Equal(new Vector2(2, -2), (Vector2)Play.Piece(7).GameObject.transform.localPosition);
            }
        }

        [Fact]
        public void PiecesTurnJoinSnapAndSolveThePuzzle()
        {
            using (new Fresh())
            {
                // A rotated 2x2 game, so pieces may start with nonzero Turns.
                var puzzle = Play.StartGame(Play.NewGame(Play.Photo("photo.jpg"), 2, 2, true));
                var matched = 0;
                var solvedPieces = 0;
                puzzle.PieceRelativelyMatched += (sender, args) => matched++;
                puzzle.PieceSolved += (sender, args) => solvedPieces++;
                // Spreading keeps every piece apart, so each drag and tap below reaches exactly
                // one piece.
                Play.Spread();

                var first = Play.Piece(1);
                var turns = first.Turns;
                Play.Tap(first);
                // One tap adds one quarter turn and wraps at 4, so 3 becomes 0.
                Assert.Equal((turns + 1) % 4, first.Turns);
                foreach (var piece in puzzle.Pieces)
                {
                    // Every piece has to be upright before pieces can be joined or placed.
                    while (piece.Turns != 0)
                    {
                        Play.Tap(piece);
                    }
                }

                var second = Play.Piece(2);
                // Piece 2's home is 2 units right of piece 1's, so a drop off by (0.3, 0.2) is
                // near enough to join them, and one match event fires.
                Play.Drag(Play.OnScreen(second), Play.OnScreen((Vector2)first.GameObject.transform.localPosition + new Vector2(2.3f, 0.2f)));
                Assert.Equal(new[] { 1 }, second.ConnectedPieceIds);
                Assert.Equal(new[] { 2 }, first.ConnectedPieceIds);
                Assert.Equal(1, matched);

                // Dropping the pair 0.3 from piece 1's home (0, 0) snaps both pieces home, and
                // piece 2 ends exactly at its own home (2, 0).
                Play.Drag(Play.OnScreen(first), Play.OnScreen(new Vector2(0.3f, -0.3f)));
                Assert.True(first.IsSolved);
                Assert.True(second.IsSolved);
                Assert.Equal(new Vector2(2, 0), (Vector2)second.GameObject.transform.localPosition);
                Assert.False(puzzle.IsSolved);

                // Piece 3's home is (0, -2); a drop a whole piece-height below it, at (0, -4),
                // must not count as solved.
                Play.Drag(Play.OnScreen(Play.Piece(3)), Play.OnScreen(new Vector2(0, -4)));
                Assert.False(Play.Piece(3).IsSolved);
                Play.Drag(Play.OnScreen(Play.Piece(3)), Play.OnScreen(new Vector2(0, -2)));
                Play.Drag(Play.OnScreen(Play.Piece(4)), Play.OnScreen(new Vector2(2, -2)));
                Assert.True(puzzle.IsSolved);
                // Three events, though four pieces end solved: pieces 1 and 2 were solved by the
                // same drag.
                Assert.Equal(3, solvedPieces);
                Assert.True(Play.Shown("CongratsPanel"));
                // Once the puzzle is solved, the congratulations panel is shown and the stopwatch
                // display is not.
                Assert.False(Play.Shown("StopWatchDisplay"));
            }
        }

        [Fact]
        public void BoardZoomsMovesShowsEdgesAndRescattersLoosePieces()
        {
            using (new Fresh())
            {
                // A 3x3 game, so piece 5 is the only inner piece and the homes span x 0..4 and y
                // 0..-4.
                var puzzle = Play.StartGame(Play.NewGame(Play.Photo("photo.jpg"), 3, 3, false));
                var camera = puzzle.Camera;
                var size = camera.orthographicSize;
                var place = camera.transform.position;

                // A scroll of 0.5 halves the orthographic size, to three decimal places, and
                // clears the zoom hint.
                Player.Scroll(0.5f);
                Player.Step();
                Assert.Equal(size / 2, camera.orthographicSize, 3);
                Assert.False(GameSettings.Instance.DisplayHints.DisplayZoomHintForGameplay);

                // Dragging the pointer 100 pixels right pans the camera left, and clears the move
                // hint.
                Play.Drag(new Vector3(5, 5), new Vector3(105, 5));
                Assert.True(camera.transform.position.x < place.x);
                Assert.False(GameSettings.Instance.DisplayHints.DisplayMoveHintForGameplay);
                Play.Click("BackToDefaultZoomButton");
                Assert.Equal(size, camera.orthographicSize, 3);
                Assert.Equal(place, camera.transform.position);

                var edges = Example.Screens.Get<UnityEngine.UI.Toggle>("ToggleEdgePiecesButton");
                // With edges-only on, inner piece 5 is hidden while edge piece 4 stays; turning it
                // off shows piece 5 again.
                edges.isOn = true;
                Assert.False(Play.Piece(5).GameObject.activeSelf);
                Assert.True(Play.Piece(4).GameObject.activeSelf);
                edges.isOn = false;
                Assert.True(Play.Piece(5).GameObject.activeSelf);

                Play.Spread();
                // Piece 1 is placed at its home (0, 0) before scattering, so it is solved.
                Play.Drag(Play.OnScreen(Play.Piece(1)), Play.OnScreen(Play.Home(Play.Piece(1))));
                // After Spread, piece 9 lies at (-4 - 3*0, 6 - 3*2) = (-4, 0).
                var spread = (Vector2)Play.Piece(9).GameObject.transform.localPosition;
                Play.Click("ScatterPiecesButton");
                // Scattering leaves the solved piece 1 in place.
                Assert.Equal(Vector2.zero, (Vector2)Play.Piece(1).GameObject.transform.localPosition);
                var scattered = (Vector2)Play.Piece(9).GameObject.transform.localPosition;
                Assert.NotEqual(spread, scattered);
                // A loose piece lands outside the board, taken as homes 0..4 and 0..-4 with one
                // unit of margin on each side.
                Assert.True(scattered.x < -1 || scattered.x > 5 || scattered.y > 1 || scattered.y < -5);
            }
        }

        [Fact]
        public void SavedGameResumesWithItsPiecesAndTime()
        {
            using (new Fresh())
            {
                var photo = Play.Photo("photo.jpg");
                var puzzle = Play.StartGame(Play.NewGame(photo, 2, 2, true));
                Play.Spread();
                // Positions are taken right after Spread; nothing moves them again before the
                // save.
                var layout = puzzle.Pieces.ToDictionary(p => p.Id, p => (Vector2)p.GameObject.transform.localPosition);
                Player.Wait(2);

                Play.Click("PauseButton");
                Assert.True(Play.Shown("PausePopup"));
                // The second spent in the pause popup must not count: the saved time stays about 2
                // seconds, not 3.
                Player.Wait(1);
                Play.Click("SaveButton");
                Assert.True(Play.Shown("SavedButton"));
                Assert.False(Play.Shown("SaveButton"));

                // The saved game is found again by its photo path and keeps the pieces' turns for
                // the check after reloading.
                var saved = PuzzleGame.LoadByLocalImagePath(photo);
                var turns = saved.Pieces.ToDictionary(p => p.Id, p => p.Turns);
                Assert.InRange(saved.TotalPlayingTime.TotalSeconds, 1.9, 2.1);
                Assert.Equal(4, PuzzleGame.ExtractPuzzleInfo(saved).PieceCount);
                Assert.True(PuzzleGame.ExtractPuzzleInfo(saved).IsRotated);

                Play.Click("ResumeButton");
                Assert.False(Play.Shown("PausePopup"));
                Player.PressKey(KeyCode.Escape);
                Player.Step();
                Assert.True(Play.Shown("PausePopup"));
                Player.Wait(1);
                // The paused popup reopened with Escape again stops the clock, so the extra second
                // does not count.
                Assert.InRange(Play.Puzzle.Data.TotalPlayingTime.TotalSeconds, 1.9, 2.2);
                Play.Click("QuitButton");
                Player.Step(2);
                Assert.Equal("Main", Player.CurrentScene);
                // Quitting returns to Main and marks the single play-history entry as cancelled.
                Assert.NotNull(new LocalRepository().GetAllPlayHistoryDatas().Single().CancelledOn);

                // Resuming from the saved game list must restore each piece's place and turns as
                // they were at the save.
                new CommonPuzzleBehaviour().LoadSavedPuzzle(new PuzzleGame().LoadPuzzleGameLites().Single());
                Player.Step(3);
                Assert.Equal("GamePlay", Player.CurrentScene);
                foreach (var piece in Play.Puzzle.Pieces)
                {
                    Assert.Equal(layout[piece.Id], (Vector2)piece.GameObject.transform.localPosition);
                    Assert.Equal(turns[piece.Id], piece.Turns);
                }
                Assert.InRange(Play.Puzzle.Data.TotalPlayingTime.TotalSeconds, 2, 2.2);
                // The stopwatch resumes from the saved time, so its text starts at two seconds.
                Assert.StartsWith("00:02", Play.Text("StopWatchDisplay"));
            }
        }
    }
}

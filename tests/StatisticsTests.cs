/*
 * These tests cover solved-game statistics. Games are stored as PlayHistory and processed by
 * StatisticManager, then read back as PackStatistic lists, both locally and after the local stats
 * file is deleted and the service supplies them again. Two tests play on the device and check that
 * a quit game is not counted as solved. One of them holds the service while quitting and checks
 * that a history inserted meanwhile stays on the device afterward.
 */
using System;
using System.IO;
using System.Linq;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Persistence;
using Assets.scripts.Kernel.Stats;
using UnityEngine;
using Xunit;

namespace Puzzle.Tests
{
    public class StatisticsTests
    {
        /// <summary>
        /// All histories built by Game and processed by Solve use this user id, and Statistics
        /// reads for it by default.
        /// </summary>
        private const int UserId = 5;

        [Fact]
        public void SolvedGamesAreCountedLocallyPushedAndReadBackFromTheService()
        {
            using (new Fresh())
            using (new Service())
            {
                var runner = Fresh.Add<JigsawBehaviour>("Runner");
                // The same pack and photo are solved with 10 and then 20 pieces, and
                // AssertStatistics expects 20, so the later result wins.
                Solve(runner, Game(1, 1, 10));
                Solve(runner, Game(1, 1, 20));
                Solve(runner, Game(null, null, 15, "own.jpg"));

                AssertStatistics(Statistics(runner));
                // After processing, no play history is left locally.
                Assert.Empty(new LocalRepository().GetAllPlayHistoryDatas());

                // With the local file deleted, the same statistics must come back, and afterward
                // local stats exist again.
                File.Delete(LocalRepositoryPath.GetStatDataFilePathByUserId(UserId));
                AssertStatistics(Statistics(runner));
                Assert.True(LocalRepository.IsLocalStatsAvailable(UserId));

                File.Delete(LocalRepositoryPath.GetStatDataFilePathByUserId(UserId));
                using (Service.WebPageServer())
                {
                    // Under WebPageServer the read yields an empty array.
                    Assert.Empty(Statistics(runner));
                }
            }
        }

        [Fact]
        public void QuitGameKeptOnTheDeviceIsNotCountedAsSolved()
        {
            using (new Fresh())
            {
                // A service is created and disposed at once, so the games below run while no
                // service is up.
                new Service().Dispose();
                Play.QuitGame("quit.jpg");
                Play.StartGame(Play.NewGame(Play.Photo("solved.jpg"), 2, 2, false));
                Player.Wait(0.3f);
                Play.SolveAll();
                // Statistics are read for the guest, whose user id is null, once local stats
                // exist.
                Play.Until(() => LocalRepository.IsLocalStatsAvailable(null));

                var own = Statistics(Fresh.Add<JigsawBehaviour>("Runner"), null).Single();
                Assert.Equal("solved.jpg", own.PhotoStatisticList.Single().LocalFileName);
                Assert.Equal(1, own.TotalSolved);
            }
        }

        [Fact]
        public void QuitGameReachesTheServiceOnceAndLeavesTheDeviceWhereALaterResultStays()
        {
            using (new Fresh())
            using (var service = new Service())
            {
                Play.StartMain();
                Play.StartGame(Play.NewGame(null, 2, 2, false, photoId: 1));
                Play.Until(() => Play.Puzzle.Pieces.Length == 4);
                Play.Click("PauseButton");
                // Hold returns a release delegate. The quit is sent while the service is held, and
                // a later history is inserted locally before release.
                var release = service.Hold();
                Play.Click("QuitButton");
                Player.Step(2);
                Assert.Equal("Main", Player.CurrentScene);
                var later = Game(1, 2, 10);
                new LocalRepository().InsertData(later);
                release();
                // After release, only the later history remains locally, and the pack shows one
                // game played and none solved.
                Play.Until(() => new LocalRepository().GetAllPlayHistoryDatas().Length == 1);
                Assert.Equal(later.GameId, new LocalRepository().GetAllPlayHistoryDatas().Single().GameId);

                var pack = Statistics(Fresh.Add<JigsawBehaviour>("Runner"), null).Single(s => s.PackId == 1);
                Assert.Equal(1, pack.TotalPlayed);
                Assert.Equal(0, pack.TotalSolved);
            }
        }

        private static void AssertStatistics(PackStatistic[] statistics)
        {
            var pack = statistics.Single(s => s.PackId == 1);
            Assert.Equal(20, pack.PhotoStatisticList.Single(p => p.PhotoId == 1).NumberOfPieces);
            var own = statistics.Single(s => s.PackId == null);
            Assert.Equal(15, own.PhotoStatisticList.Single(p => p.LocalFileName == "own.jpg").NumberOfPieces);
        }

        private static PlayHistory Game(int? packId, int? imageId, short pieces, string localImage = null)
        {
            return new PlayHistory
            {
                GameId = Guid.NewGuid(),
                UserId = UserId,
                InstallationId = GameSettings.Instance.InstallationId,
                RemotePackId = packId,
                RemoteImageId = imageId,
                LocalImageUri = localImage,
                StartedOn = DateTime.UtcNow.AddMinutes(-5),
                CompletedOn = DateTime.UtcNow,
                NumberOfPieces = pieces
            };
        }

        private static void Solve(JigsawBehaviour runner, PlayHistory game)
        {
            runner.StartCoroutine(StatisticManager.ProcessHistoryData(UserId, runner, game));
            // Processing is given 0.1 seconds before the wait starts for the raw data file to be
            // removed.
            Player.Wait(0.1f);
            Assert.True(Player.StepUntil(() => !File.Exists(LocalRepositoryPath.GetRawDataFilePath())));
        }

        private static PackStatistic[] Statistics(JigsawBehaviour runner, int? userId = UserId)
        {
            PackStatistic[] statistics = null;
            // The callback sets the result, and the stepping loop ends as soon as it is non-null.
            new StatisticManager().GetAllPackStatistic(userId, runner, (sender, args) => statistics = args.AllStats);
            Assert.True(Player.StepUntil(() => statistics != null));
            return statistics;
        }
    }
}

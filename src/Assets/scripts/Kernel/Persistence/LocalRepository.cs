/*
 * Keeps play history and per-user pack statistics as JSON files on the device. New play records
 * are added to the history file, then the statistics are rebuilt by loading the stored stats on a
 * background task and merging every completed play into them. The history file also acts as an
 * outbox: a remote push removes only the entries it sent. File paths come from
 * LocalRepositoryPath, so the history and statistics readers and writers work on the same files.
 */
namespace Assets.scripts.Kernel.Persistence
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Assets.scripts.Kernel.Common;
    using Assets.scripts.Kernel.Stats;
    using Assets.scripts.Kernel.Tasks;
    using Newtonsoft.Json;

    public class LocalRepository : global::Kernel.Persistence.IRepository
    {
        /// <summary>
        /// Reads the statistics in a background task run as a coroutine on the given behaviour; the
        /// callback gets the loaded stats when the task ends, with this repository as sender.
        /// </summary>
        public void GetAllPackStatistic(int? userId, JigsawBehaviour behaviour, EventHandler<PackStatsLoadedEventArgs> statsLoaded)
        {
            var task = new LoadLocalStatistikTask(userId)
                       {
                           ExecutionType = TaskExecutionType.Background
                       };
            task.Ended += (sender, args) =>
            {
                var allStats = task.Result;
                if (statsLoaded != null)
                {
                    statsLoaded(this,new PackStatsLoadedEventArgs(allStats));
                }
            };
            task.ExecuteCoroutine(behaviour);
        }

        /// <summary>
        /// Coroutine: it writes the new record first, yields one frame, then starts the statistics
        /// rebuild with the full updated history list.
        /// </summary>
        public IEnumerator ProcessHistoryData(int? userId, JigsawBehaviour behaviour, PlayHistory data)
        {
            var dataList = this.InsertData(data);
            yield return null;
            this.RecalculateStatistics(userId, behaviour, dataList);
        }

        /// <summary>
        /// Reads the whole history file, appends the record and rewrites the whole file; the
        /// returned list holds every stored record, including the new one.
        /// </summary>
        public List<PlayHistory> InsertData(PlayHistory newData)
        {
            PlayHistory[] data = this.GetAllPlayHistoryDatas();
            var histories = data.ToList();
            histories.Add(newData);
            File.WriteAllText(LocalRepositoryPath.GetRawDataFilePath(), JsonConvert.SerializeObject(histories));
            return histories;
        }

        /// <summary>
        /// A missing or empty history file gives an empty array rather than an error.
        /// </summary>
        public PlayHistory[] GetAllPlayHistoryDatas()
        {
            if (!IsLocalHistoryAvailable())
            {
                return new PlayHistory[]{};
            }
            string json = File.ReadAllText(LocalRepositoryPath.GetRawDataFilePath());
            return string.IsNullOrEmpty(json) ? new PlayHistory[] { } : JsonConvert.DeserializeObject<PlayHistory[]>(json);
        }

        private static bool IsLocalHistoryAvailable()
        {
            var path = LocalRepositoryPath.GetRawDataFilePath();
            return File.Exists(path);
        }

        public static bool IsLocalStatsAvailable(int? userId)
        {
            string path = LocalRepositoryPath.GetStatDataFilePathByUserId(userId);
            return File.Exists(path);
        }

        public static void UpdateStatistics(int? userId, List<PackStatistic> datas)
        {
            File.WriteAllText(LocalRepositoryPath.GetStatDataFilePathByUserId(userId), JsonConvert.SerializeObject(datas));
        }

        /// <summary>
        /// Removes the pushed histories; those written since the push began stay for the next one.
        /// </summary>
        public void ClearLocalHistory(PlayHistory[] pushedHistories)
        {
            // Records are compared by their JSON text, and each pushed copy removes at most one
            // stored match: pushed [A] against stored [A, A, B] leaves [A, B].
            var pushed = pushedHistories.Select(JsonConvert.SerializeObject).ToList();
            var remaining = this.GetAllPlayHistoryDatas().Where(h => !pushed.Remove(JsonConvert.SerializeObject(h))).ToList();
            // When nothing is left, the file is deleted rather than kept as an empty list, and a
            // missing file already reads as no history.
            if (remaining.Any())
            {
                File.WriteAllText(LocalRepositoryPath.GetRawDataFilePath(), JsonConvert.SerializeObject(remaining));
            }
            else
            {
                File.Delete(LocalRepositoryPath.GetRawDataFilePath());
            }
        }

        /// <summary>
        /// Loads the saved stats, merges the given histories in, and writes the result back for
        /// this user, all inside the load callback. Because the whole history is passed each time,
        /// a photo's entry only changes when a play beats its stored piece count.
        /// </summary>
        public void RecalculateStatistics(int? userId, JigsawBehaviour behaviour, List<PlayHistory> datas)
        {
            this.GetAllPackStatistic(userId, behaviour, (sender, args) =>
            {
                PackStatistic[] allStats = args.AllStats;
                var packStatistics = allStats.ToList();
                // Only finished plays count towards statistics.
                foreach (PlayHistory history in datas.Where(h => h.CompletedOn != null))
                {
                    var packFound = false;
                    foreach (PackStatistic packStatistic in packStatistics)
                    {
                        // A pack matches when its id equals the play's remote pack id. A pack with
                        // no id also matches any play that has a local image, so local photos are
                        // gathered under the id-less pack.
                        if (packStatistic.PackId != history.RemotePackId)
                        {
                            if (packStatistic.PackId != null || history.LocalImageUri == null)
                            {
                                continue;
                            }
                        }
                        // The loop does not stop at the first matching pack, so every pack that
                        // passes the test above is updated.
                        packFound = true;
                        var photoStatistics = packStatistic.PhotoStatisticList;
                        var photoFound = false;
                        var withLessPieces = false;
                        foreach (PhotoStatistic photoStat in photoStatistics)
                        {
                            // A photo matches by remote image id or by local file name; a null on
                            // the stats side never matches.
                            if ((photoStat.PhotoId == null || photoStat.PhotoId != history.RemoteImageId) && (photoStat.LocalFileName == null || photoStat.LocalFileName != history.LocalImageUri))
                            {
                                continue;
                            }
                            photoFound = true;
                            // Example: the stored entry has 24 pieces and the play has 48, so the
                            // entry is replaced by a 48-piece one; a 12-piece play leaves it as it
                            // is. Removing inside the foreach is followed straight away by break,
                            // so the loop never goes on over the changed list.
                            if (history.NumberOfPieces > photoStat.NumberOfPieces)
                            {
                                photoStatistics.Remove(photoStat);
                                withLessPieces = true;
                            }
                            break;
                        }
                        if (photoFound)
                        {
                            if (withLessPieces)
                            {
                                photoStatistics.Add(CreatePhotoStatistics(history));
                            }
                        }
                        else
                        {
                            photoStatistics.Add(CreatePhotoStatistics(history));
                            // TotalSolved is reset to the number of photo entries only when a new
                            // photo is added; a replacement keeps the count the same.
                            packStatistic.TotalSolved = photoStatistics.Count;
                        }
                    }
                    // No pack matched, so a new pack is created from this play with one solved
                    // photo.
                    if (!packFound)
                    {
                        var stats = new PackStatistic
                        {
                            PackId = history.RemotePackId,
                            TotalSolved = 1
                        };

                        var photoHistory = CreatePhotoStatistics(history);
                        var statsList = new List<PhotoStatistic>();
                        statsList.Add(photoHistory);
                        stats.PhotoStatisticList = statsList;
                        packStatistics.Add(stats);
                    }
                }
                // The whole merged list overwrites the user's statistics file.
                UpdateStatistics(userId, packStatistics);
            });
        }

        private static PhotoStatistic CreatePhotoStatistics(PlayHistory data)
        {
            return new PhotoStatistic
            {
                PhotoId = data.RemoteImageId,
                LocalFileName = data.LocalImageUri,
                NumberOfPieces = data.NumberOfPieces,
                SolvedWithRotation = data.Rotation
            };
        }
    }
}

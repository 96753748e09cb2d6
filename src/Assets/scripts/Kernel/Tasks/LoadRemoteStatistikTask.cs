/*
 * Downloads pack statistics from the puzzle service, keyed by a user id when one is given and
 * otherwise by this installation's id. The JSON reply is read as merged histories and flattened
 * into one PackStatistic per photo pack, plus at most one entry for all local images. The list is
 * written to LocalRepository and then exposed as the result. An unparsable reply or a failed
 * request goes to LoadFailed, and the default result is an empty array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Networks;
using Assets.scripts.Kernel.Persistence;
using Assets.scripts.Kernel.Stats;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.scripts.Kernel.Tasks
{
    public class LoadRemoteStatistikTask : InternetTask<PackStatistic[]>
    {
        /// <summary>
        /// Null selects the installation-id request instead of the user-id one.
        /// </summary>
        private readonly int? _userId;


        public LoadRemoteStatistikTask(int? userId)
        {
            _userId = userId;
        }


        protected override PackStatistic[] GetDefaultResult()
        {
            return new PackStatistic[0];
        }


        protected override IEnumerator Execute(JigsawBehaviour behaviour)
        {
            SignalStart();

            string requestUrl = _userId.HasValue
                ? PuzzleServiceEndpoint.GetPackStatsByUserId(_userId)
                : PuzzleServiceEndpoint.GetPackStatsByInstallationId(GameSettings.Instance.InstallationId.ToString());

            var client = NetworkAdapter.GetFromPuzzleService(requestUrl);
            yield return client;
            if (NetworkAdapter.IsSuccess(client))
            {
                RemoteRepository.MergedHistories mergedHistories;
                try
                {
                    mergedHistories = JsonConvert.DeserializeObject<RemoteRepository.MergedHistories>(client.text);
                }
                catch (Exception exception)
                {
                    LoadFailed(exception);
                    SignalEnd();
                    yield break;
                }

                List<PackStatistic> resultList = ConvertToPackStatistic(mergedHistories, _userId);

                // The local store is updated before Result is set, and the same nullable user id
                // is passed along.
                LocalRepository.UpdateStatistics(_userId, resultList);

                Result = resultList.ToArray();
            }
            else
            {
                LoadFailed(client.error);
            }

            SignalEnd();
        }


        /// <summary>
        /// Missing-connection warnings are not forwarded to AppNotification. The Warned event still
        /// fires, because SignalWarning raises it before calling this.
        /// </summary>
        protected override void ProcessWarning(Exception warning)
        {
            if (!(warning is NoInternetConnectionException))
                base.ProcessWarning(warning);
        }


        /// <summary>
        /// Pack entries copy PackId and the played and solved totals from the service. Each photo
        /// history becomes a PhotoStatistic with its piece count and rotation flag.
        /// </summary>
        private List<PackStatistic> ConvertToPackStatistic(RemoteRepository.MergedHistories histories, int? userId)
        {
            var packStatisticList = new List<PackStatistic>();

            PhotoPackHistorySuccess[] photoPackHistories = histories.PhotoPacksHistories;
            foreach (PhotoPackHistorySuccess photoPackHistory in photoPackHistories)
            {
                var packStatisticItem = new PackStatistic
                {
                    UserId = userId,
                    PackId = photoPackHistory.PackId,
                    TotalPlayed = photoPackHistory.TotalPlayed,
                    TotalSolved = photoPackHistory.TotalSolved
                };

                packStatisticItem.PhotoStatisticList =
                    (from item in photoPackHistory.PhotoHistorySuccesses
                        select new PhotoStatistic
                        {
                            PhotoId = item.PhotoId,
                            NumberOfPieces = item.NumberOfPieces,
                            SolvedWithRotation = item.PieceRotation
                        }).ToList();

                packStatisticList.Add(packStatisticItem);
            }

            LocalImageHistorySuccess[] localImageHistories = histories.LocalImagesHistories;
            // All local images are grouped into one entry with no PackId, and each history counts
            // as both played and solved. For example, three local histories give TotalPlayed 3,
            // TotalSolved 3 and three PhotoStatistic items. With none, no entry is added.
            if (localImageHistories.Length > 0)
            {
                var packStatisticItem = new PackStatistic
                {
                    UserId = userId,
                    TotalPlayed = localImageHistories.Length,
                    TotalSolved = localImageHistories.Length
                };

                packStatisticItem.PhotoStatisticList =
                    (from item in localImageHistories
                        select new PhotoStatistic
                        {
                            LocalFileName = item.LocalImageUri,
                            NumberOfPieces = item.NumberOfPieces,
                            SolvedWithRotation = item.PieceRotation
                        }).ToList();

                packStatisticList.Add(packStatisticItem);
            }

            return packStatisticList;
        }
    }
}

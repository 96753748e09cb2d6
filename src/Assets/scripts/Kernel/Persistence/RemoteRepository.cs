/*
 * Talks to the remote side for statistics and history through background tasks run as coroutines.
 * Loaded statistics go back through a callback, as in the local repository. A history push works
 * on a snapshot of the local records and, once the server accepts it, removes just those records
 * from the local file.
 */
namespace Assets.scripts.Kernel.Persistence
{
    using System;
    using Assets.scripts.Kernel.Common;
    using Assets.scripts.Kernel.Stats;
    using Assets.scripts.Kernel.Tasks;
    using global::Kernel.Persistence;

    public class RemoteRepository : IRepository
    {
        /// <summary>
        /// The callback runs when the remote load task ends and gets its result, with this
        /// repository as sender.
        /// </summary>
        public void GetAllPackStatistic(int? userId, JigsawBehaviour behaviour, EventHandler<PackStatsLoadedEventArgs> statsLoaded)
        {
            var task = new LoadRemoteStatistikTask(userId)
                       {
                           ExecutionType = TaskExecutionType.Background
                       };
            task.Ended += (sender, args) =>
            {
                var allstats = task.Result;
                if (statsLoaded != null)
                {
                    statsLoaded(this, new PackStatsLoadedEventArgs(allstats));
                }
            };
            task.ExecuteCoroutine(behaviour);
        }


        public void PushAndCleanHistory(JigsawBehaviour behaviour, LocalRepository repository)
        {
            // Takes a snapshot of every stored record at this moment and pushes that snapshot.
            PlayHistory[] histories = repository.GetAllPlayHistoryDatas();
            this.PushAndCleanHistory(behaviour, histories, repository);
        }

        public void PushAndCleanHistory(JigsawBehaviour behaviour, PlayHistory[] histories, LocalRepository repository)
        {
            var task = new PushHistoryTask(histories)
                       {
                           ExecutionType = TaskExecutionType.Background
                       };
            task.Ended += (sender, args) =>
            {
                // Local records are removed only after a push reports success; on failure the file
                // stays unchanged so the same records can be sent again. Records written during
                // the push are not in the snapshot, so they stay for the next push.
                if (task.Result)
                {
                    repository.ClearLocalHistory(histories);
                }
            };
            task.ExecuteCoroutine(behaviour);
        }

        /// <summary>
        /// Holds photo pack histories and local image histories side by side as two arrays.
        /// </summary>
        public class MergedHistories
        {
            #region Public Properties

            public PhotoPackHistorySuccess[] PhotoPacksHistories { set; get; }

            public LocalImageHistorySuccess[] LocalImagesHistories { set; get; }

            #endregion
        }
    }
}

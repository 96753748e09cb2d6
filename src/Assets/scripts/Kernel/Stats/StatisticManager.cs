using System;
using System.Collections;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Persistence;
using Kernel.Persistence;

namespace Assets.scripts.Kernel.Stats
{
    /// <summary>
    /// Reads statistics and writes play history, keeping the local store first and the server
    /// second.
    /// </summary>
    public class StatisticManager
    {
        public void GetAllPackStatistic(int? userId, JigsawBehaviour behaviour,
            EventHandler<PackStatsLoadedEventArgs> loadedEventHandler)
        {
            IRepository repository;

            // Local statistics are preferred whenever they exist for this user. Otherwise the
            // server is asked.
            if (LocalRepository.IsLocalStatsAvailable(userId))
                repository = new LocalRepository();
            else
                repository = new RemoteRepository();

            repository.GetAllPackStatistic(userId, behaviour, loadedEventHandler);
        }

        /// <summary>
        /// Saves the game data to database, to make a history for stats.
        /// </summary>
        /// <param name="data">Data containing game and user informations.</param>
        /// <param name="userId">The game user. May be null if it is an unregestered user.</param>
        public static IEnumerator ProcessHistoryData(int? userId, JigsawBehaviour behaviour, PlayHistory data)
        {
            //push locally
            var localRepository = new LocalRepository();
            // The local save is waited on before the push, so the remote push finds the new entry.
            yield return behaviour.StartCoroutine(localRepository.ProcessHistoryData(userId, behaviour, data));

            //push remote
            var remoteRepository = new RemoteRepository();
            remoteRepository.PushAndCleanHistory(behaviour, localRepository);
        }

        public IEnumerator PushCancelGameHistory(JigsawBehaviour behaviour, PlayHistory data)
        {
            //push locally
            var localRepository = new LocalRepository();
            var datas = localRepository.InsertData(data);

            // Waits one frame before the remote push.
            yield return null; //to remain concurrent

            //push remote
            var remoteRepository = new RemoteRepository();
            remoteRepository.PushAndCleanHistory(behaviour, datas.ToArray(), localRepository);
        }
    }
}

/*
 * Repository contract loading pack statistics for an optional user id, reporting results through a
 * supplied handler.
 */
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Stats;
using System;

namespace Kernel.Persistence
{
    public interface IRepository
    {
        void GetAllPackStatistic(int? userId, JigsawBehaviour behaviour, EventHandler<PackStatsLoadedEventArgs> loadedEventHandler);
    }
}

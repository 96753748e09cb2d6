/*
 * Carries every loaded PackStatistic to the handler given to StatisticManager.GetAllPackStatistic;
 * it is set once by the constructor.
 */
using System;

namespace Assets.scripts.Kernel.Stats
{
    public class PackStatsLoadedEventArgs : EventArgs
    {
        public PackStatsLoadedEventArgs(PackStatistic[] allStats)
        {
            AllStats = allStats;
        }

        public PackStatistic[] AllStats { get; private set; }
    }
}

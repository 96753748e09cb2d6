/*
 * Holds per-pack solved and played totals for an optional user, plus one PhotoStatistic per photo.
 */
using System.Collections.Generic;

namespace Assets.scripts.Kernel.Stats
{
    public class PackStatistic
    {

        /// <summary>
        /// Starts as an empty list, so the getter returns a usable list unless a setter replaces
        /// it.
        /// </summary>
        private List<PhotoStatistic> _photoStatisticList = new List<PhotoStatistic>();
   
        public int? UserId { get; set; }

        public int? PackId { get; set; }

        public int TotalSolved { get; set; }

        public int TotalPlayed { get; set; }

        public List<PhotoStatistic> PhotoStatisticList
        {
            get { return _photoStatisticList; }
            set { _photoStatisticList = value; }
        }
    }
}

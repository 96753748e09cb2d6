/*
 * Holds per-pack solved and played totals plus an array of photo success records; PackId is
 * nullable.
 */
namespace Assets.scripts.Kernel.Stats
{
    public class PhotoPackHistorySuccess 
    {
        public int? PackId { get; set; }

        public int TotalSolved { get; set; }

        public int TotalPlayed { get; set; }

        public PhotoHistorySuccess[] PhotoHistorySuccesses { get; set; }

    }
}

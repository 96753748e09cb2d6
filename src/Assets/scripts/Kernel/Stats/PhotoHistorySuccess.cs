/*
 * Records a solved photo by its id, piece count and rotation setting.
 */
namespace Assets.scripts.Kernel.Stats
{
    public class PhotoHistorySuccess 
    {
        public int PhotoId { get; set; }

        public int NumberOfPieces { get; set; }

        public bool PieceRotation { get; set; }
    }
}

/// <summary>
/// Records a solved local image by URI, piece count and rotation.
/// </summary>
public class LocalImageHistorySuccess
{
    public string LocalImageUri { get; set; }

    public int NumberOfPieces { get; set; }

    public bool PieceRotation { get; set; }
}

/// <summary>
/// Holds one photo's stats: remote id or local file, pieces, rotation.
/// </summary>
public class PhotoStatistic
{
    public int? PhotoId { get; set; }

    public string LocalFileName { get; set; }

    public int NumberOfPieces { get; set; }

    public bool SolvedWithRotation { get; set; }
}

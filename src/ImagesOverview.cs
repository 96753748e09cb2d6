/// <summary>
/// Image counts for a pack, with an optional representative image id.
/// </summary>
public class ImagesOverview
{
    public int? RepresentativeImageId { get; set; }
    public int TotalActiveImages { get; set; }
    public int TotalImages { get; set; }
}

/*
 * Pack record with pricing helpers: days left on a special price, discount percent, and the active
 * images.
 */
using System;
using System.Linq;

public class PhotoPack
{
    public string CreatedOn { get; set; }
    public string Description { get; set; }
    public int Id { get; set; }
    public RemoteImageData[] Images { get; set; }
    public ImagesOverview ImagesOverview { get; set; }
    public bool IsActive { get; set; }
    public string Name { get; set; }
    public int Order { get; set; }
    public double? SpecialPrice { get; set; }
    public DateTime? SpecialPriceFrom { get; set; }
    public DateTime? SpecialPriceTo { get; set; }
    public double? StandardPrice { get; set; }
    public int Type { get; set; }
    public string UpdatedOn { get; set; }

    public int DaysLeft
    {
        get
        {
            // Example: an end 1.2 days ahead gives 2, an end already past gives 0 or less, and no
            // end gives 0.
            return SpecialPriceTo.HasValue ? (int)Math.Ceiling((SpecialPriceTo.Value - DateTime.UtcNow).TotalDays) : 0;
        }
    }

    public int PercentDiscounted()
    {
        // If either price is null the ratio is null and the result is 0.
        double? percentage = SpecialPrice / StandardPrice;
        int percentDiscounted = 0;
        if (percentage != null)
            percentDiscounted = (int)((1 - percentage) * 100);
        return percentDiscounted;
    }

    public RemoteImageData[] PlayableImages
    {
        // Null when Images is null; otherwise only the active images.
        get { return Images == null ? null : Images.Where(image => image.IsActive).ToArray(); }
    }
}

/*
 * Picks representative or random images from photo packs, and random entries from id or path
 * arrays, using a Random that the caller supplies.
 */
using System;
using System.Linq;

namespace Assets.scripts.Kernel.Products
{
  public class PhotoPacksUtils
  {
    /// <summary>
    /// Returns images from any pack whose id equals some pack's representative id, in
    /// pack-then-image order. A representative id that matches no image adds nothing.
    /// </summary>
    public static RemoteImageData[] GetRepresentativeImageData(PhotoPackInfo[] photoPacks)
    {
      var photoIds = photoPacks.Select(pp => pp.PackInfo);

      var packInfoItems = photoIds.ToArray();

      var repImageIds = packInfoItems.Select(pp => pp.ImagesOverview.RepresentativeImageId);

      var repImages = 
        packInfoItems
          .SelectMany(pi => pi.Images)
          .Where(img => repImageIds.Contains(img.Id))
          .ToArray();

      return repImages;
    }

    /// <summary>
    /// Returns null for null or empty packs or when no representative image matches; otherwise
    /// Next(0, n) picks an index from 0 to n-1.
    /// </summary>
    public static RemoteImageData GetRandomizedImageData(PhotoPackInfo[] photoPacks, Random random)
    {
      if (photoPacks == null || !photoPacks.Any())
      {
        return null;
      }

      var representativeImages = GetRepresentativeImageData(photoPacks);
      if (!representativeImages.Any())
      {
        return null;
      }

      if (representativeImages.Length == 1)
      {
        return representativeImages[0];
      }

      var randomValue = random.Next(0, representativeImages.Length);

      return representativeImages[randomValue];
    }

    /// <summary>
    /// An empty array throws IllegalInputException; with one element, random is not used.
    /// </summary>
    public static int GetRandomizedImageId(int[] imageIds, Random random)
    {
      if (imageIds.Length == 0)
      {
        throw new IllegalInputException("array length cannot be 0");
      }

      var randomValue = imageIds.Length > 1 ? random.Next(0, imageIds.Length) : 0;

      return imageIds[randomValue];
    }

    public static string GetRandomizedLocalImage(string[] paths, Random random)
    {
      if (paths.Length == 0)
      {
        throw new IllegalInputException("array length cannot be 0");
      }

      var randomValue = paths.Length > 1 ? random.Next(0, paths.Length) : 0;

      return paths[randomValue];
    }
  }

  public class IllegalInputException : Exception
  {
    public IllegalInputException(string message)
      : base(message)
    {
    }
  }
}

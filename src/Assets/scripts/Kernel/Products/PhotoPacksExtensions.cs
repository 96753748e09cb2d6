/*
 * Finds image data and the owning pack by photo id, searching the Images of every pack.
 */
using System.Linq;

namespace Assets.scripts.Kernel.Products
{
  public static class PhotoPacksExtensions
  {
    /// <summary>
    /// Throws when no image, or more than one image across all packs, has the id.
    /// </summary>
    public static RemoteImageData GetImageData(this PhotoPackInfo[] packs, int photoId)
    {
      var image =
        packs
          .SelectMany(pack => pack.PackInfo.Images)
          .Single(img => img.Id == photoId);

      return image;
    }

    /// <summary>
    /// Returns false when nothing matches.
    /// </summary>
    public static bool TryGetImageData(this PhotoPackInfo[] packs, int photoId, out RemoteImageData image)
    {
      image =
        packs
          .SelectMany(pack => pack.PackInfo.Images)
          .SingleOrDefault(img => img.Id == photoId);

      return image != null;
    }

    /// <summary>
    /// Returns null when no pack contains the id.
    /// </summary>
    public static PhotoPackInfo GetByPhotoId(this PhotoPackInfo[] packs, int photoId)
    {
      return
        packs.SingleOrDefault(pack => pack.PackInfo.Images.Any(image => image.Id == photoId));
    }
  }
}

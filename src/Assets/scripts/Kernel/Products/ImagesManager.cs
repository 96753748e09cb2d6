/*
 * Keeps a disk cache of original and thumbnail images under the app's persistent data folder,
 * keyed by image id and file extension, and reconciles it with a list of remote image
 * descriptions. Initialize first rebuilds the in-memory entry list from the files it finds on
 * disk. It then deletes files for ids that are no longer listed, adds file-less entries for new
 * ids, and wipes files whose extension or size no longer match. Save, load and query calls look
 * entries up by id in that shared list, so they depend on Initialize having run for the current
 * image set. Errors while writing files are passed to the error logger rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.scripts.Kernel.Common;
using UnityEngine;

namespace Assets.scripts.Kernel.Products
{
  /// <summary>
  /// Thrown by the save methods when the entry list is empty, which is the only sign of an
  /// uninitialized cache that they check.
  /// </summary>
  public class CacheMightNotBeInitializedException : Exception
  {
    public CacheMightNotBeInitializedException()
      :
        base(
        "Cache might not be initialized. Please double check that the method Initialize() was called before.")
    {
    }
  }

  public class ImagesManager
  {
    private static ImagesManager _imagesManager;

    /// <summary>
    /// Normally holds one entry per image id; every lookup below matches on Id with Single or
    /// SingleOrDefault.
    /// </summary>
    private readonly List<CachedImage> _cachedImages = new List<CachedImage>();

    public static ImagesManager Current
    {
      get { return _imagesManager ?? (_imagesManager = new ImagesManager()); }
    }

    /// <summary>
    /// Throws ArgumentNullException on null; an empty array makes every detected entry a deletion
    /// candidate.
    /// </summary>
    public void Initialize(RemoteImageData[] images)
    {
      if (images == null)
      {
        throw new ArgumentNullException("images");
      }

      // Rebuilt from disk on every call, so entries from an earlier Initialize do not carry over.
      _cachedImages.Clear();
      _cachedImages.AddRange(CachedImage.Detect());

      var cachedIds = _cachedImages.Select(img => img.Id);

      // Cached ids missing from images; e.g. disk holds 3 and 7 and images list 7 and 9, so only 3
      // is deleted.
      var idsToDelete = cachedIds.Where(id => images.All(img => img.Id != id)).ToArray();

      foreach (var idToDelete in idsToDelete)
      {
        var cachedImage = _cachedImages.Single(img => img.Id == idToDelete);

        // A failed delete is logged and the entry is still removed in finally, so Initialize goes
        // on; its files may stay on disk.
        try
        {
          cachedImage.DeleteFiles();
        }
        catch (Exception ex)
        {
          ErrorLogger.ReportError(ex);
        }
        finally
        {
          _cachedImages.Remove(cachedImage);
        }
      }

      // In the example, 9 gets a new entry with no files; its extension comes from the remote file
      // name, so a later save writes "9_origin.png" for a .png.
      var idsToAdd = images.Select(img => img.Id).Where(id => _cachedImages.All(img => img.Id != id)).ToArray();
      foreach (var idToAdd in idsToAdd)
      {
        var image = images.Single(img => img.Id == idToAdd);
        var cachedImage = new CachedImage
        {
          Id = idToAdd,
          Extension = Path.GetExtension(image.FileName)
        };

        _cachedImages.Add(cachedImage);
      }

      // Ids already cached before this call, 7 in the example.
      var idsToUpdate = images.Select(img => img.Id).Where(id => idsToAdd.All(idToAdd => idToAdd != id)).ToArray();
      foreach (var idToUpdate in idsToUpdate)
      {
        var image = images.Single(img => img.Id == idToUpdate);
        var cachedImage = _cachedImages.Single(img => img.Id == idToUpdate);
        // Old files are deleted before Extension is replaced because paths are built from
        // Extension; this delete is not wrapped in try, so an IO error leaves Initialize.
        if (!AreSame(image, cachedImage))
        {
          cachedImage.DeleteFiles();
          cachedImage.Extension = Path.GetExtension(image.FileName);
        }
      }
    }

    /// <summary>
    /// Returns false for an unknown id instead of throwing, and true only once the original file
    /// exists.
    /// </summary>
    public bool IsOriginCached(int imageId)
    {
      var cachedImage = _cachedImages.SingleOrDefault(img => img.Id == imageId);

      return cachedImage != null && cachedImage.IsReadyForPlaying;
    }

    public bool IsThumbnailCached(int imageId)
    {
      var cachedImage = _cachedImages.SingleOrDefault(img => img.Id == imageId);

      return cachedImage != null && cachedImage.IsReadyForPreviewing;
    }

    /// <summary>
    /// Single throws InvalidOperationException when the id was not in the array passed to
    /// Initialize.
    /// </summary>
    public void SaveOrigin(RemoteImageData image, Texture2D texture)
    {
      CheckWhetherCacheInitialized();
      var cachedImage = _cachedImages.Single(img => img.Id == image.Id);
      cachedImage.SaveOrigin(texture);
    }

    public void SaveOrigin(RemoteImageData image, byte[] data)
    {
      CheckWhetherCacheInitialized();
      var cachedImage = _cachedImages.Single(img => img.Id == image.Id);
      cachedImage.SaveOrigin(data);
    }

    public void SaveThumbnail(RemoteImageData image, Texture2D texture)
    {
      SaveThumbnail(image.Id, texture);
    }

    public void SaveThumbnail(RemoteImageData image, byte[] data)
    {
      SaveThumbnail(image.Id, data);
    }

    public void SaveThumbnail(int imageId, Texture2D texture)
    {
      CheckWhetherCacheInitialized();
      var cachedImage = _cachedImages.Single(img => img.Id == imageId);
      cachedImage.SaveThumbnail(texture);
    }

    public void SaveThumbnail(int imageId, byte[] data)
    {
      CheckWhetherCacheInitialized();
      var cachedImage = _cachedImages.Single(img => img.Id == imageId);
      cachedImage.SaveThumbnail(data);
    }

    /// <summary>
    /// Unlike the Is...Cached queries, this throws for an unknown id and does not check
    /// initialization.
    /// </summary>
    public Texture2D LoadOrigin(int imageId)
    {
      var cachedImage = _cachedImages.Single(img => img.Id == imageId);

      return cachedImage.LoadOrigin();
    }

    public Texture2D LoadThumbnail(int imageId)
    {
      var cachedImage = _cachedImages.Single(img => img.Id == imageId);

      return cachedImage.LoadThumbnail();
    }

    /// <summary>
    /// Only emptiness is checked, so Initialize with an empty image array also leads to this
    /// exception on save.
    /// </summary>
    private void CheckWhetherCacheInitialized()
    {
      if (!_cachedImages.Any())
      {
        throw new CacheMightNotBeInitializedException();
      }
    }

    /// <summary>
    /// Same when the extensions match ignoring case and each file already on disk has the expected
    /// size; missing files are not compared. E.g. ".PNG" vs ".png", a 2048-byte origin with
    /// ImageFileSize 2048 and no thumbnail gives true. A null ThumbnailFileSize counts as 0.
    /// </summary>
    private static bool AreSame(RemoteImageData image, CachedImage cachedImage)
    {
      var isPlayable = cachedImage.IsReadyForPlaying;
      var isPreviewable = cachedImage.IsReadyForPreviewing;
      var thumbnailFileSize = image.ThumbnailFileSize ?? 0L;

      return string.Equals(Path.GetExtension(image.FileName), cachedImage.Extension, StringComparison.OrdinalIgnoreCase)
             && (!isPlayable || image.ImageFileSize == cachedImage.OriginSize)
             && (!isPreviewable || thumbnailFileSize == cachedImage.ThumbnailSize);
    }

    /// <summary>
    /// Holds only id and extension; every size and readiness property queries the file system on
    /// each read.
    /// </summary>
    private class CachedImage
    {
      private const string Folder = "_CachedImages";
      private const string OriginSuffix = "origin";
      private const string ThumbnailSuffix = "thumbnail";

      public int Id { get; set; }

      public string Extension { get; set; }

      /// <summary>
      /// Returns 0 when the file is missing, so a missing file and an empty file look the same
      /// here.
      /// </summary>
      public long OriginSize
      {
        get
        {
          var path = GetAbsolutePath(GetOriginFileName(this));
          return File.Exists(path) ?
                   new FileInfo(path).Length
                   : 0L;
        }
      }

      public long ThumbnailSize
      {
        get
        {
          var path = GetAbsolutePath(GetThumbnailFileName(this));
          return File.Exists(path)
                   ? new FileInfo(path).Length
                   : 0L;
        }
      }

      public bool IsReadyForPlaying
      {
        get { return File.Exists(GetAbsolutePath(GetOriginFileName(this))); }
      }

      public bool IsReadyForPreviewing
      {
        get { return File.Exists(GetAbsolutePath(GetThumbnailFileName(this))); }
      }

      /// <summary>
      /// Deletes only files that exist, at paths built from the current Extension.
      /// </summary>
      public void DeleteFiles()
      {
        if (IsReadyForPlaying)
        {
          File.Delete(GetAbsolutePath(GetOriginFileName(this)));
        }

        if (IsReadyForPreviewing)
        {
          File.Delete(GetAbsolutePath(GetThumbnailFileName(this)));
        }
      }

      public void SaveOrigin(Texture2D texture)
      {
        var fileName = GetOriginFileName(this);
        var absolutePath = GetAbsolutePath(fileName);
        TrySaveFile(absolutePath, texture);
      }

      public void SaveOrigin(byte[] data)
      {
        var fileName = GetOriginFileName(this);
        var path = GetAbsolutePath(fileName);
        TrySaveFile(path, data);
      }

      public void SaveThumbnail(Texture2D texture)
      {
        var fileName = GetThumbnailFileName(this);
        var path = GetAbsolutePath(fileName);
        TrySaveFile(path, texture);
      }

      public void SaveThumbnail(byte[] data)
      {
        var fileName = GetThumbnailFileName(this);
        var path = GetAbsolutePath(fileName);
        TrySaveFile(path, data);
      }

      public Texture2D LoadOrigin()
      {
        return LoadFile(GetAbsolutePath(GetOriginFileName(this)));
      }

      public Texture2D LoadThumbnail()
      {
        return LoadFile(GetAbsolutePath(GetThumbnailFileName(this)));
      }

      /// <summary>
      /// E.g. the persistent data path joined with "_CachedImages" and "42_origin.png".
      /// </summary>
      private static string GetAbsolutePath(string fileName)
      {
        var relativePath = Path.Combine(Folder, fileName);

        return Path.Combine(GetPersistentDataPath(), relativePath);
      }

      /// <summary>
      /// Id 42 with ".png" gives "42_origin.png"; Detect parses this form back into id and
      /// extension.
      /// </summary>
      private static string GetOriginFileName(CachedImage image)
      {
        return string.Format("{0}_{1}{2}", image.Id, OriginSuffix, image.Extension);
      }

      private static string GetThumbnailFileName(CachedImage image)
      {
        return string.Format("{0}_{1}{2}", image.Id, ThumbnailSuffix, image.Extension);
      }

      /// <summary>
      /// Picks the encoder from the path's extension: PNG for .png, JPEG for .jpg or .jpeg; any
      /// other extension writes nothing. Exceptions are logged, not thrown.
      /// </summary>
      private static void TrySaveFile(string path, Texture2D texture)
      {
        try
        {
          byte[] bytes = null;

          var extension = Path.GetExtension(path);
          if (string.Equals(".png", extension, StringComparison.OrdinalIgnoreCase))
          {
            bytes = texture.EncodeToPNG();
          }
          else if (string.Equals(".jpg", extension, StringComparison.OrdinalIgnoreCase)
                   || string.Equals(".jpeg", extension, StringComparison.OrdinalIgnoreCase))
          {
            bytes = texture.EncodeToJPG();
          }

          if (bytes != null)
          {
            SaveFile(path, bytes);
          }
        }
        catch (Exception ex)
        {
          ErrorLogger.ReportError(ex);
        }
      }

      /// <summary>
      /// Null data is skipped without a write or an error.
      /// </summary>
      private static void TrySaveFile(string path, byte[] data)
      {
        try
        {
          if (data != null)
          {
            SaveFile(path, data);
          }
        }
        catch (Exception ex)
        {
          ErrorLogger.ReportError(ex);
        }
      }

      /// <summary>
      /// The folder is created on first write, since Detect may have found none.
      /// </summary>
      private static void SaveFile(string path, byte[] data)
      {
        var folder = Path.Combine(GetPersistentDataPath(), Folder);

        if (!Directory.Exists(folder))
        {
          Directory.CreateDirectory(folder);
        }

        System.IO.File.WriteAllBytes(path, data);
      }

      private static string GetPersistentDataPath()
      {
        return Application.persistentDataPath;
      }

      private static Texture2D LoadFile(string path)
      {
        return ImageUtils.LoadTexture(path);
      }

      /// <summary>
      /// Splits each file name without its extension on "_"; only names with exactly two parts
      /// whose first part is an integer count. "42_origin.png" and "42_thumbnail.png" both yield
      /// (42, ".png"), and grouping merges them into one entry. The second part is not checked
      /// against the suffixes.
      /// </summary>
      public static CachedImage[] Detect()
      {
        var folder = Path.Combine(GetPersistentDataPath(), Folder);

        if (!Directory.Exists(folder))
        {
          return new CachedImage[0];
        }

        var directoryInfo = new DirectoryInfo(folder);
        var files = directoryInfo.GetFiles();

        return
          files
            .Select(file => new
              {
                extension = Path.GetExtension(file.FullName),
                tokens =
                  Path.GetFileNameWithoutExtension(file.FullName).Split(new[] {"_"},
                    StringSplitOptions.RemoveEmptyEntries)
              })
            .Where(dyn => dyn.tokens.Length == 2)
            .Select(dyn =>
              {
                // TryParse sets integer to 0 on failure; those rows are dropped by the isIdInteger
                // filter.
                int integer;
                return new
                {
                  isIdInteger = int.TryParse(dyn.tokens[0], out integer),
                  id = integer, 
                  dyn.extension
                };
              })
            .Where(dyn => dyn.isIdInteger)
            .GroupBy(dyn => new {dyn.id, dyn.extension})
            .Select(dyn => new CachedImage
              {
                Id = dyn.Key.id,
                Extension = dyn.Key.extension
              })
            .ToArray();
      }
    }
  }
}

/*
 * Saves, lists and deletes the player's photo files in one folder under Unity's persistent data
 * path. Saving writes the bytes under a fresh random name and then raises OnOwnPuzzleAdded on the
 * shared instance with the new file's data. Listing is static and returns an empty array when the
 * folder does not exist. Each file is described by its name, its full path and its size on disk.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Assets.scripts.Kernel.OwnGallery
{
    /// <summary>
    /// The player's own photos, kept in the data folder's "OwnPhotos" folder.
    /// </summary>
    public class OwnPuzzleManager
    {
        private const string Folder = "OwnPhotos";

        private static OwnPuzzleManager _instance;

        public event EventHandler<OwnPuzzleAddedEventArgs> OnOwnPuzzleAdded;

        public static OwnPuzzleManager Instance
        {
            get { return _instance ?? (_instance = new OwnPuzzleManager()); }
        }

        private static string FolderPath
        {
            get { return Path.Combine(Application.persistentDataPath, Folder); }
        }

        /// <summary>Keeps the photo under a new name with its type's extension.</summary>
        public LocalImageData SaveOwnImage(byte[] image, PickedImageResult.GraphicFileMime mime)
        {
            // Creates the folder on the first save and does nothing when it already exists.
            Directory.CreateDirectory(FolderPath);
            // A GUID in "N" form is 32 hex digits with no hyphens. Png gets ".png", while both Jpg
            // and Unknown get ".jpg".
            var path = Path.Combine(FolderPath, Guid.NewGuid().ToString("N") + (mime == PickedImageResult.GraphicFileMime.Png ? ".png" : ".jpg"));
            File.WriteAllBytes(path, image);
            var data = ToLocalImageData(path);
            // The event fires only after the file is written, so handlers can read the file and
            // its size.
            var added = OnOwnPuzzleAdded;
            if (added != null)
            {
                added(this, new OwnPuzzleAddedEventArgs(data));
            }
            return data;
        }

        /// <summary>The kept photos, oldest first.</summary>
        public static LocalImageData[] LoadAllLocalImageData()
        {
            // Files with the same creation time are ordered by name, which keeps the order stable.
            return !Directory.Exists(FolderPath)
                ? new LocalImageData[0]
                : new DirectoryInfo(FolderPath).GetFiles().OrderBy(f => f.CreationTimeUtc).ThenBy(f => f.Name)
                    .Select(f => ToLocalImageData(f.FullName)).ToArray();
        }

        public void DeleteOwnPhoto(string fileName)
        {
            // Takes a bare file name, as held in LocalImageData.FileName, and joins it to the
            // photo folder.
            File.Delete(Path.Combine(FolderPath, fileName));
        }

        private static LocalImageData ToLocalImageData(string path)
        {
            return new LocalImageData { FileName = Path.GetFileName(path), FilePath = path, ImageFileSize = new FileInfo(path).Length };
        }

        public class OwnPuzzleAddedEventArgs : EventArgs
        {
            public OwnPuzzleAddedEventArgs(LocalImageData localImageData)
            {
                LocalImageData = localImageData;
            }

            public LocalImageData LocalImageData { get; private set; }
        }
    }
}

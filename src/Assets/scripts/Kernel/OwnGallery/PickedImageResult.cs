/*
 * Carries a picked photo's texture and file type, and works out the type from a file's extension.
 */
using System;
using System.IO;
using UnityEngine;

namespace Assets.scripts.Kernel.OwnGallery
{
    /// <summary>
    /// A photo picked from the gallery and the type of file it came in.
    /// </summary>
    public class PickedImageResult
    {
        public enum GraphicFileMime
        {
            Unknown,
            Png,
            Jpg
        }

        public Texture Texture { get; set; }

        public GraphicFileMime Mime { get; set; }

        public static GraphicFileMime MimeOf(string path)
        {
            // Extensions are compared without regard to case, so "a.JPEG" gives Jpg and "a.PNG"
            // gives Png. A null path, or any other extension, gives Unknown.
            var extension = Path.GetExtension(path ?? string.Empty);
            if (string.Equals(extension, ".png", StringComparison.OrdinalIgnoreCase))
            {
                return GraphicFileMime.Png;
            }
            return string.Equals(extension, ".jpg", StringComparison.OrdinalIgnoreCase) || string.Equals(extension, ".jpeg", StringComparison.OrdinalIgnoreCase)
                ? GraphicFileMime.Jpg
                : GraphicFileMime.Unknown;
        }
    }
}

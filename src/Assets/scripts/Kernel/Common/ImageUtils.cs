/*
 * Turns PNG or JPG bytes, or the file at a path, into a texture; the path overload reads the whole
 * file and decodes it through the byte overload.
 */
using System;
using System.IO;
using UnityEngine;

namespace Assets.scripts.Kernel.Common
{
    public static class ImageUtils
    {
        /// <summary>
        /// Decodes PNG or JPG bytes; throws when they are no image.
        /// </summary>
        public static Texture2D LoadTexture(this byte[] data)
        {
            // LoadImage resizes this 2x2 texture to the image's size.
            var texture = new Texture2D(2, 2);
            if (data == null || !texture.LoadImage(data))
            {
                throw new ArgumentException("The data is no PNG or JPG image.", "data");
            }
            return texture;
        }

        public static Texture2D LoadTexture(this string path)
        {
            return File.ReadAllBytes(path).LoadTexture();
        }
    }
}

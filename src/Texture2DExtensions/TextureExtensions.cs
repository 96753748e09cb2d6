/*
 * Rotates a texture by a quarter turn, crops it to a rectangle, or resamples it to a new size with
 * bilinear blending. Each method builds a bottom-up, row-major pixel array in the new shape from
 * the old pixels, then calls Resize, SetPixels and Apply in that order, so the array must already
 * match the new dimensions when it is set.
 */
using System;
using UnityEngine;

namespace Texture2DExtensions
{
    /// <summary>
    /// Turns, cuts and resamples a texture's pixels in place. Pixel (0, 0) is the bottom-left
    /// corner, as the engine counts them.
    /// </summary>
    public static class TextureExtensions
    {
        /// <summary>
        /// Turns the picture a quarter: 90 degrees counter-clockwise, -90 clockwise.
        /// </summary>
        public static void Rotate(this Texture2D texture, float degrees)
        {
            // Only values within 0.01 of 90 or -90 pass, so 0, 180 and 45 all throw; past this
            // check, a positive value always means the counter-clockwise branch.
            if (Math.Abs(Math.Abs(degrees) - 90) > 0.01f)
            {
                throw new ArgumentException("Only quarter turns of 90 or -90 degrees are supported.", "degrees");
            }
            int width = texture.width, height = texture.height;
            var source = texture.GetPixels();
            var turned = new Color[source.Length];
            // The turned image is height wide and width tall, so y runs over the old width, x runs
            // over the old height, and the output index is y * height + x.
            for (var y = 0; y < width; y++)
            {
                for (var x = 0; x < height; x++)
                {
                    // For a picture 3 wide and 2 tall turned by 90, output (0, 0) takes source
                    // index (2 - 1 - 0) * 3 + 0 = 3, the old top-left pixel, which becomes the new
                    // bottom-left as a counter-clockwise turn needs.
                    var from = degrees > 0 ? (height - 1 - x) * width + y : x * width + (width - 1 - y);
                    turned[y * height + x] = source[from];
                }
            }
            texture.Resize(height, width);
            texture.SetPixels(turned);
            texture.Apply();
        }

        /// <summary>
        /// Keeps the pixels inside the rectangle, clipped to the texture.
        /// </summary>
        public static void Crop(this Texture2D texture, Rect area)
        {
            // The corner is rounded and kept inside the texture, and the size is clamped between 1
            // and the space left to the right and above, so even a rectangle wholly outside keeps
            // one pixel; on 100x80, area (90, -5, 30, 20) becomes x 90, y 0, width 10, height 20.
            var x = Mathf.Clamp(Mathf.RoundToInt(area.x), 0, texture.width - 1);
            var y = Mathf.Clamp(Mathf.RoundToInt(area.y), 0, texture.height - 1);
            var width = Mathf.Clamp(Mathf.RoundToInt(area.width), 1, texture.width - x);
            var height = Mathf.Clamp(Mathf.RoundToInt(area.height), 1, texture.height - y);
            // The pixels are read before Resize, because the texture's contents are undefined
            // after it.
            var pixels = texture.GetPixels(x, y, width, height);
            texture.Resize(width, height);
            texture.SetPixels(pixels);
            texture.Apply();
        }

        /// <summary>
        /// Resamples the picture to the new size, blending the four nearest pixels.
        /// </summary>
        public static void Scale(this Texture2D texture, int width, int height)
        {
            int oldWidth = texture.width, oldHeight = texture.height;
            var source = texture.GetPixels();
            var scaled = new Color[width * height];
            for (var y = 0; y < height; y++)
            {
                // Each output pixel centre maps back to a source coordinate, floored at 0, whose
                // fraction past y0 weights the row above; scaling 4 rows to 2, y = 0 gives 0.5, so
                // rows 0 and 1 are blended half and half.
                var fy = Math.Max(0, (y + 0.5f) * oldHeight / height - 0.5f);
                // y1 is clamped to the last row, so at the top edge both samples come from the
                // same row.
                int y0 = Math.Min((int)fy, oldHeight - 1), y1 = Math.Min(y0 + 1, oldHeight - 1);
                for (var x = 0; x < width; x++)
                {
                    var fx = Math.Max(0, (x + 0.5f) * oldWidth / width - 0.5f);
                    int x0 = Math.Min((int)fx, oldWidth - 1), x1 = Math.Min(x0 + 1, oldWidth - 1);
                    var bottom = Color.Lerp(source[y0 * oldWidth + x0], source[y0 * oldWidth + x1], fx - x0);
                    var top = Color.Lerp(source[y1 * oldWidth + x0], source[y1 * oldWidth + x1], fx - x0);
                    scaled[y * width + x] = Color.Lerp(bottom, top, fy - y0);
                }
            }
            texture.Resize(width, height);
            texture.SetPixels(scaled);
            texture.Apply();
        }
    }
}

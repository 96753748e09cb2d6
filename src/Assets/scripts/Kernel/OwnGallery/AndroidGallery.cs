/*
 * Starts a device gallery pick and turns a successful result's image data into a texture with a
 * MIME type taken from its path; a failed pick, missing data or data that is no image reaches
 * OnSelected as null.
 */
using System;
using Assets.scripts.Kernel.Common;

namespace Assets.scripts.Kernel.OwnGallery
{
    /// <summary>
    /// The device's photo gallery: the pick comes back as an AndroidImagePickResult, which counts
    /// only when it holds an image.
    /// </summary>
    public class AndroidGallery : GalleryBase
    {
        public override void SelectOwnImage()
        {
            DeviceGallery.PickImage((code, imageData, imagePath) =>
            {
                var result = new AndroidImagePickResult(code, imageData, imagePath);
                PickedImageResult picked = null;
                if (result.IsSucceeded && result.ImageData != null)
                {
                    try
                    {
                        // LoadTexture throws ArgumentException when the data is no image; the
                        // catch logs it and leaves picked null.
                        picked = new PickedImageResult { Texture = result.ImageData.LoadTexture(), Mime = PickedImageResult.MimeOf(result.ImagePath) };
                    }
                    catch (ArgumentException exception)
                    {
                        JPLog.Error("The picked file is no image: " + exception.Message);
                    }
                }
                OnSelected(picked);
            });
        }
    }
}

using Assets.scripts.Kernel.Networks;
using Assets.scripts.Kernel.Products;
using UnityEngine;

namespace Assets.scripts.Kernel.Tasks
{
    /// <summary>
    ///     Load thumbnail task. This load photo task will cache thumbnail after downloading, and we don't need
    ///     cache, because we have already cached.
    /// </summary>
    public class LoadThumbnailTask : LoadPhotoTask
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="LoadThumbnailTask" /> class.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <param name="errorTexture">Error texture.</param>
        /// <param name="noConnectionTexture">No connection texture.</param>
        public LoadThumbnailTask(string filePath, Texture2D errorTexture = null, Texture2D noConnectionTexture = null)
            : base(new LocalImageData {FilePath = filePath}, errorTexture, noConnectionTexture)
        {
            // This constructor builds LocalImageData, so the remote caching path is never reached.
            // The flag only matters for consistency.
            CacheAfterLoading = false;
        }


        /// <summary>
        ///     Initializes a new instance of the <see cref="LoadThumbnailTask" /> class.
        /// </summary>
        /// <param name="remoteImageId">Remote image identifier.</param>
        /// <param name="errorTexture">Error texture.</param>
        /// <param name="noConnectionTexture">No connection texture.</param>
        public LoadThumbnailTask(int remoteImageId, Texture2D errorTexture = null, Texture2D noConnectionTexture = null)
            : base(new RemoteImageData {Id = remoteImageId}, errorTexture, noConnectionTexture)
        {
            // Remote thumbnails are not re-saved after download.
            CacheAfterLoading = false;
        }


        /// <summary>
        /// This constructor leaves CacheAfterLoading true, so downloaded thumbnails go through
        /// SaveThumbnail.
        /// </summary>
        public LoadThumbnailTask(ImageData imageData, Texture2D errorTexture = null, Texture2D noConnectionTexture = null)
            : base(imageData, errorTexture, noConnectionTexture)
        {
        }


        /// <summary>
        /// These overrides send cache lookup, URL and save to the thumbnail store instead of the
        /// origin store.
        /// </summary>
        protected override bool IsPhotoCached(RemoteImageData remoteImageData)
        {
            return ImagesManager.Current.IsThumbnailCached(remoteImageData.Id);
        }


        protected override Texture2D LoadCachedPhoto(RemoteImageData remoteImageData)
        {
            return ImagesManager.Current.LoadThumbnail(remoteImageData.Id);
        }


        protected override string BuildRequestUri(RemoteImageData remoteImageData)
        {
            return PuzzleServiceEndpoint.GetThumbnailUrl(remoteImageData.Id);
        }


        protected override void CachePhoto(RemoteImageData remoteImageData, byte[] image)
        {
            ImagesManager.Current.SaveThumbnail(remoteImageData, image);
        }
    }
}

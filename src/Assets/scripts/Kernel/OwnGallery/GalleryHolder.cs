using Assets.scripts.Kernel.Common;
using UnityEngine;

namespace Assets.scripts.Kernel.OwnGallery
{
    /// <summary>
    /// Keeps the scene's photo gallery, so the pick that one screen starts another can read.
    /// </summary>
    public class GalleryHolder : JigsawBehaviour
    {
        private GalleryBase _gallery;

        public GalleryBase Gallery
        {
            get { return _gallery ?? (_gallery = new AndroidGallery()); }
        }

        /// <summary>The scene's holder, made when it has none.</summary>
        public static GalleryHolder GetHolder()
        {
            return FindObjectOfType<GalleryHolder>() ?? new GameObject("GalleryHolder").AddComponent<GalleryHolder>();
        }
    }
}

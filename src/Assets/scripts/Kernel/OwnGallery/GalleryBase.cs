using System;

namespace Assets.scripts.Kernel.OwnGallery
{
    /// <summary>
    /// A place to pick the player's own photos from. Selected tells whether the pick worked; the
    /// picked photo is then read once with ConsumeLatestData.
    /// </summary>
    public abstract class GalleryBase
    {
        private PickedImageResult _latest;

        public event EventHandler<SelectOwnPhotoArgs> Selected;

        public abstract void SelectOwnImage();

        public PickedImageResult ConsumeLatestData()
        {
            var latest = _latest;
            _latest = null;
            return latest;
        }

        /// <summary>Null when nothing was picked.</summary>
        protected void OnSelected(PickedImageResult result)
        {
            _latest = result;
            var selected = Selected;
            if (selected != null)
            {
                selected(this, new SelectOwnPhotoArgs(result != null));
            }
        }

        public class SelectOwnPhotoArgs : EventArgs
        {
            public SelectOwnPhotoArgs(bool isSuccess)
            {
                IsSuccess = isSuccess;
            }

            public bool IsSuccess { get; private set; }
        }
    }
}

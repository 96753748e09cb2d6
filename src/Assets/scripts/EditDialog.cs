/*
 * Lets the user frame a picked photo inside a fixed crop frame, then saves the framed region as a
 * PNG or JPG image through OwnPuzzleManager. Enabling the dialog takes the latest gallery result
 * and fits it to cover the frame, turning portrait images a quarter turn; it then records the
 * photo's size and position, which disabling restores. Each Update reads touches: two fingers
 * moving apart or together zoom through Scale, and one finger drags through MovePhoto. BounceBack
 * runs after each zoom step and when a drag ends, pulling the photo's edges back over the frame.
 * Saving first resizes the texture's pixels to the on-screen photo size and then crops the frame's
 * rectangle out of it, so crop coordinates are in UI units.
 */
using System;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.OwnGallery;
using Texture2DExtensions;
using UnityEngine;
using UnityEngine.UI;
using RawImage = UnityEngine.UI.RawImage;

namespace Assets.scripts
{
    /// <summary>
    /// Modal photo editor whose public fields are set in the Unity inspector; OnAwake attaches the
    /// button handlers.
    /// </summary>
    public class EditDialog : ModalDialog
    {
        /// <summary>
        /// Multiplier from the per-frame change in finger distance to the zoomDistance passed to
        /// Scale, so a 10-unit pinch becomes 40.
        /// </summary>
        private const float ZoomSpeed = 4;
        /// <summary>
        /// Step, in photo height units, of one desktop scale button press; ScaleUp passes it
        /// negated so the photo grows.
        /// </summary>
        private const int DestopScaleSpeed = 80;
        /// <summary>
        /// Seconds both fingers may stay still before the pinch state is dropped and restarted.
        /// </summary>
        private const float TimeToResetSwiping = 2;

        public Button CloseButton;
        public Button PlayButton;
        public Button RotateButton;
        public Button SaveButton;
        public Button DesktopScaleUpButton;
        public Button DesktopScaleDownButton;
        public RawImage Photo;
        public RectTransform Frame;

        public HintPanel ZoomHintPanel;
        public HintPanel MoveHintPanel;

        /// <summary>
        /// Photo world position captured at the end of OnEnable and put back in OnDisable.
        /// </summary>
        private Vector3 _originalPhotoPos;

        private Vector3 _mouseLastPos = Vector3.zero;
        /// <summary>
        /// Picked image being edited; its Mime chooses the encoder in Crop, and Close clears its
        /// Texture.
        /// </summary>
        private PickedImageResult _latestResult;
        /// <summary>
        /// Set by Scale when the photo is no wider than the frame; while set, further shrinking is
        /// refused.
        /// </summary>
        private bool _minScaleReached;

        /// <summary>
        /// Frame size floored to whole units, read in OnEnable; Scale compares the photo width
        /// against it.
        /// </summary>
        private Int32 _frameWidth;

        private Int32 _frameHeight;

        /// <summary>
        /// The texture shown in Photo; it is rotated, resampled and cropped in place, so its pixels
        /// change during editing.
        /// </summary>
        private Texture2D _desTexture2D;
        /// <summary>
        /// Photo sizeDelta after the initial fit in OnEnable; OnDisable restores it.
        /// </summary>
        private Vector2 _originalSizeDelta;
        /// <summary>
        /// True once the current two-finger gesture has stored its starting positions.
        /// </summary>
        private bool _isSwiping;
        /// <summary>
        /// Time at which both fingers became stationary; null while they move or when no gesture is
        /// active.
        /// </summary>
        private float? _swipingStartedTime;
        /// <summary>
        /// Set after a stationary hold of TimeToResetSwiping seconds; the next Update clears all
        /// pinch state through ResetSwipe.
        /// </summary>
        private bool _isSwipingReset;
        /// <summary>
        /// Touch positions from the previous pinch frame, used to get each finger's swipe
        /// direction.
        /// </summary>
        private Vector2 _lastFirstTouchPosition;
        private Vector2 _lastSecondTouchPosition;

        /// <summary>
        /// Local copies of the hint settings, cleared on the first zoom or move and written back in
        /// OnDisable, so a hint that has been used is not shown again.
        /// </summary>
        private bool _zoomHintEnable;
        private bool _moveHintEnable;

        /// <summary>
        /// Hooks each button once; the rotate button always turns by -90 degrees.
        /// </summary>
        protected override void OnAwake()
        {
            base.OnAwake();

            this.CloseButton.onClick.AddListener(this.CloseButtonOnClick);
            this.PlayButton.onClick.AddListener(this.Play);
            this.RotateButton.onClick.AddListener(() => { this.Rotate(-90f); });
            this.SaveButton.onClick.AddListener(this.DoneCrop);
            this.DesktopScaleUpButton.onClick.AddListener(this.ScaleUp);
            this.DesktopScaleDownButton.onClick.AddListener(this.ScaleDown);
        }

        /// <summary>
        /// Runs each time the dialog is shown and loads the image from ConsumeLatestData; if that
        /// returns null, the Texture access below throws.
        /// </summary>
        private void OnEnable()
        {
            this.EnableModalDialog();

            this._zoomHintEnable = GameSettings.Instance.DisplayHints.DisplayZoomHintForPhotoEditor;
            this._moveHintEnable = GameSettings.Instance.DisplayHints.DisplayMoveHintForPhotoEditor;
            if (this._zoomHintEnable)
            {
                this.ZoomHintPanel.gameObject.SetActive(true);
            }

            if (this._moveHintEnable)
            {
                this.MoveHintPanel.gameObject.SetActive(true);
            }

            GalleryHolder holder = GalleryHolder.GetHolder();
            GalleryBase gallery = holder.Gallery;
            this._latestResult = gallery.ConsumeLatestData();
            this.Photo.texture = this._latestResult.Texture;
            this._desTexture2D = (Texture2D) this.Photo.texture;
            // Landscape or square images are fitted directly; portrait ones go through Rotate,
            // which also fits them.
            if (this._desTexture2D.width >= this._desTexture2D.height)
            {
                this.ScaleFitToFrame(this._desTexture2D);
            }
            else
            {
                this.Rotate(90);
            }

            // These values are read after the fit, so they describe the fitted photo and not its
            // layout before enabling.
            this._originalPhotoPos = this.Photo.transform.position;
            JPLog.Debug("EditDialog _originalPhotoPos: " + this._originalPhotoPos);
            JPLog.Debug("EditDialog Frame Pos: " + this.Frame.position);
            this._frameWidth = Mathf.FloorToInt(this.Frame.rect.width);
            this._frameHeight = Mathf.FloorToInt(this.Frame.rect.height);
            JPLog.Debug("EditDialog _frameWidth, _frameHeight: " + this._frameWidth + "," + this._frameHeight);
            this._originalSizeDelta = this.Photo.rectTransform.sizeDelta;
            JPLog.Debug("EditDialog _originalSizeDelta: " + this._originalSizeDelta);
        }

        /// <summary>
        /// Runs when Close deactivates the object; it restores the layout captured in OnEnable and
        /// stores the hint choices back into GameSettings.
        /// </summary>
        private void OnDisable()
        {
            this.DisableModalDialog();

            JPLog.Debug("EditDialog OnDisable");

            this.Photo.rectTransform.sizeDelta = this._originalSizeDelta;
            this.Photo.transform.position = this._originalPhotoPos;
            this._minScaleReached = false;
            GameSettings.Instance.DisplayHints.DisplayZoomHintForPhotoEditor = this._zoomHintEnable;
            GameSettings.Instance.DisplayHints.DisplayMoveHintForPhotoEditor = this._moveHintEnable;
        }

        /// <summary>
        /// Only touch input is polled; both zooming and one-finger moving start in
        /// DetectSwipeWithTouches.
        /// </summary>
        private void Update()
        {
            this.DetectSwipeWithTouches();
        }

        /// <summary>
        /// Turns the texture's pixels, swaps the photo's width and height to match, then refits to
        /// the frame; a photo shown at 600x800 becomes 800x600 before ScaleFitToFrame.
        /// </summary>
        private void Rotate(float degree)
        {
            this._desTexture2D.Rotate(degree);
            this.Photo.rectTransform.sizeDelta = new Vector2(this.Photo.rectTransform.sizeDelta.y,
                this.Photo.rectTransform.sizeDelta.x);
            this.ScaleFitToFrame(this._desTexture2D);
        }

        /// <summary>
        /// Crop must run before Close, because Close drops the texture the crop reads; the saved
        /// data is then handed to the setup dialog.
        /// </summary>
        private void Play()
        {
            byte[] croppedBytes = this.Crop();
            LocalImageData data = OwnPuzzleManager.Instance.SaveOwnImage(croppedBytes, this._latestResult.Mime);
            this.Close();
            this.ViewToggle.ShowSetupDialog(data);
        }

        /// <summary>
        /// Same save as Play, without opening the setup dialog.
        /// </summary>
        private void DoneCrop()
        {
            byte[] croppedBytes = this.Crop();
            OwnPuzzleManager.Instance.SaveOwnImage(croppedBytes, this._latestResult.Mime);
            this.Close();
        }

        /// <summary>
        /// Resizing first makes one texture pixel equal one UI unit of the displayed photo, so the
        /// frame rectangle from CropAreaByCenterPivotPoint can be used directly as pixel
        /// coordinates.
        /// </summary>
        private byte[] Crop()
        {
            this.PerformTextureScale();
            Rect cropRect = this.CropAreaByCenterPivotPoint(this.Frame);
            this._desTexture2D.Crop(cropRect);

            byte[] croppedBytes;
            // Keeps the source format; any other Mime throws before anything is saved.
            if (this._latestResult.Mime.Equals(PickedImageResult.GraphicFileMime.Png))
            {
                croppedBytes = this._desTexture2D.EncodeToPNG();
            }
            else if (this._latestResult.Mime.Equals(PickedImageResult.GraphicFileMime.Jpg))
            {
                croppedBytes = this._desTexture2D.EncodeToJPG();
            }
            else
            {
                throw new UnknowImageFormatException("this type is unknown: " + this._latestResult.Mime);
            }

            return croppedBytes;
        }

        /// <summary>
        /// A negative step grows the photo, because Scale subtracts its step from the size.
        /// </summary>
        private void ScaleUp()
        {
            this.Scale(-EditDialog.DestopScaleSpeed);
        }

        private void ScaleDown()
        {
            this.Scale(EditDialog.DestopScaleSpeed);
        }

        #region modal dialog

        /// <summary>
        /// Activating the object triggers OnEnable, which loads and fits the image.
        /// </summary>
        public void Show()
        {
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// Deactivating runs OnDisable first; the texture references are then dropped so that
        /// UnloadUnusedAssets can free the texture.
        /// </summary>
        public void Close()
        {
            this.gameObject.SetActive(false);

            this._latestResult.Texture = null;
            this.Photo.texture = null;
            this._desTexture2D = null;
            Resources.UnloadUnusedAssets();
        }

        #endregion

        #region Scale Operation

        /// <summary>
        /// Changes the photo height by -zoomDistance and the width by that amount times the current
        /// width/height ratio, which keeps the aspect; a 1600x1200 photo with zoomDistance 80 takes
        /// a width step of 106.7 and becomes about 1493x1120.
        /// </summary>
        private void Scale(int zoomDistance)
        {
            // Once the floored photo width is at or under the frame width, positive (shrinking)
            // steps are ignored, while negative (growing) steps still apply.
            if (Mathf.FloorToInt(this.Photo.rectTransform.rect.width) <= this._frameWidth)
            {
                this._minScaleReached = true;
            }
            else
            {
                this._minScaleReached = false;
            }

            JPLog.Debug("EditDialog zoomDistance: " + zoomDistance);
            if (this._minScaleReached && zoomDistance > 0)
            {
                JPLog.Debug("EditDialog _minScaleReached! , cannot scale down anymore");
                return;
            }

            float height = zoomDistance;
            float width = this.GetRatioReservedWidth(height, new Vector2(this.Photo.rectTransform.rect.width,
                this.Photo.rectTransform.rect.height));
            Vector2 zoomRatio = new Vector2(width, height);
            this.Photo.rectTransform.sizeDelta =
                new Vector2(this.Photo.rectTransform.sizeDelta.x - zoomRatio.x,
                    this.Photo.rectTransform.sizeDelta.y - zoomRatio.y);
            if (this._zoomHintEnable)
            {
                this.ZoomHintPanel.FadeOut();
                this._zoomHintEnable = false;
            }

            // One step can still go below the frame; refitting restores full cover, then BounceBack
            // pulls the edges back over the frame.
            if (this.Photo.rectTransform.rect.width < this._frameWidth ||
                this.Photo.rectTransform.rect.height < this._frameHeight)
            {
                this.ScaleFitToFrame(this.Photo.texture);
            }

            this.BounceBack();
        }

        /// <summary>
        /// Sizes the photo to cover the frame using the texture's aspect, not the photo's current
        /// size; with a frame of 800x600 and a texture of 1600x1000, the height at width 800 is
        /// 500, which is under 600, so the height is matched and the photo becomes 960x600.
        /// </summary>
        private void ScaleFitToFrame(Texture texture)
        {
            // When both sides are smaller or both larger, it matches whichever side leaves the
            // other side at least as large as the frame.
            if (texture.width < this.Frame.rect.width && texture.height < this.Frame.rect.height ||
                texture.width > this.Frame.rect.width && texture.height > this.Frame.rect.height)
            {
                // widthOfTheorySize holds the height the photo would have if its width matched the
                // frame.
                float widthOfTheorySize = this.GetRatioReservedHeight(this.Frame.rect.width,
                    new Vector2(texture.width, texture.height));
                if (widthOfTheorySize >= this.Frame.rect.height)
                {
                    // use width as the base scale ratio
                    this.ScaleByWidth(texture);
                }
                else
                {
                    // use height as the base scale ratio
                    this.ScaleByHeight(texture);
                }
            }
            else if (texture.width <= this.Frame.rect.width)
            {
                // Width not larger than the frame: the width is matched.
                this.ScaleByWidth(texture);
            }
            else if (texture.height <= this.Frame.rect.height)
            {
                // This branch means the width is above the frame and the height is at or under it;
                // matching the height scales up by at least 1, so the width stays wider than the
                // frame.
                this.ScaleByHeight(texture);
            }
        }

        /// <summary>
        /// Width that keeps baseRatio's aspect for the given height; height 100 with a ratio of
        /// 1600x1200 gives 133.3.
        /// </summary>
        private float GetRatioReservedWidth(float height, Vector2 baseRatio)
        {
            return height * baseRatio.x / baseRatio.y;
        }

        /// <summary>
        /// Height that keeps baseRatio's aspect for the given width; width 800 with 1600x1000 gives
        /// 500.
        /// </summary>
        private float GetRatioReservedHeight(float width, Vector2 baseRatio)
        {
            return width * baseRatio.y / baseRatio.x;
        }

        /// <summary>
        /// Matches the frame height and derives the width from the texture aspect; sizeDelta is
        /// shifted by the difference so the photo's rect ends at exactly that size.
        /// </summary>
        private void ScaleByHeight(Texture texture)
        {
            float height = this.Frame.rect.height;
            float width = this.GetRatioReservedWidth(height,
                new Vector2(texture.width, texture.height));
            Vector2 deltaSize = this.GetDeltaSize(width, height);

            this.Photo.rectTransform.sizeDelta = this.Photo.rectTransform.sizeDelta + deltaSize;
        }

        /// <summary>
        /// Matches the frame width and derives the height from the texture aspect, applying it the
        /// same way as ScaleByHeight.
        /// </summary>
        private void ScaleByWidth(Texture originTexture)
        {
            float width = this.Frame.rect.width;
            float height = this.GetRatioReservedHeight(width,
                new Vector2(originTexture.width, originTexture.height));
            Vector2 deltaSize = this.GetDeltaSize(width, height);
            this.Photo.rectTransform.sizeDelta = this.Photo.rectTransform.sizeDelta + deltaSize;
        }

        /// <summary>
        /// Difference between a target size and the photo's current rect; adding it to sizeDelta
        /// yields the target rect whatever the anchors are, because a rect is its anchor span plus
        /// sizeDelta.
        /// </summary>
        private Vector2 GetDeltaSize(float scaledWidth, float scaledHeight)
        {
            float deltaScaledWidth = scaledWidth - this.Photo.rectTransform.rect.width;
            float deltaScaledHeight = scaledHeight - this.Photo.rectTransform.rect.height;
            return new Vector2(deltaScaledWidth, deltaScaledHeight);
        }

        /// <summary>
        /// Resamples the texture to the photo's on-screen size, floored to whole pixels; the crop
        /// rectangle is only valid in these units.
        /// </summary>
        private void PerformTextureScale()
        {
            int scaledX = Mathf.FloorToInt(this.Photo.rectTransform.rect.width);
            int scaledY = Mathf.FloorToInt(this.Photo.rectTransform.rect.height);
            JPLog.Debug("EditDialog scaledX, scaledy: " + scaledX + "," + scaledY);
            this._desTexture2D.Scale(scaledX, scaledY);
        }

        #endregion

        #region Zoom Operation

        /// <summary>
        /// Exactly two fingers zoom; any other touch count, or a pending reset, falls back to
        /// one-finger moving and clears the pinch state.
        /// </summary>
        private void DetectSwipeWithTouches()
        {
            if (Input.touchCount != 2 || this._isSwipingReset)
            {
                this.MoveWithTouch();
                this.ResetSwipe();
                return;
            }

            Touch firstTouch = Input.GetTouch(0);
            Touch secondTouch = Input.GetTouch(1);
            // Lifting either finger ends the gesture, so the next two-finger touch starts fresh.
            if (firstTouch.phase == TouchPhase.Ended || firstTouch.phase == TouchPhase.Canceled ||
                secondTouch.phase == TouchPhase.Ended || secondTouch.phase == TouchPhase.Canceled)
            {
                this.ResetSwipe();
                return;
            }

            // A pinch held still for TimeToResetSwiping seconds sets the reset flag, and the next
            // Update resets the gesture and starts it again.
            if (firstTouch.phase == TouchPhase.Stationary && secondTouch.phase == TouchPhase.Stationary)
            {
                if (this._swipingStartedTime == null)
                {
                    this._swipingStartedTime = Time.time;
                }

                if (this._swipingStartedTime != null)
                {
                    float? eslapTime = Time.time - this._swipingStartedTime;
                    if (eslapTime != null)
                    {
                        if (eslapTime.Value >= EditDialog.TimeToResetSwiping)
                        {
                            this._swipingStartedTime = null;
                            this._isSwipingReset = true;
                            return;
                        }
                    }
                }
            }

            // On the gesture's first frame both swipe vectors come out zero, so their angle is 0
            // and no zoom happens yet.
            if (!this._isSwiping)
            {
                this._lastFirstTouchPosition = firstTouch.position;
                this._lastSecondTouchPosition = secondTouch.position;
                this._isSwiping = true;
            }

            if (this._isSwiping)
            {
                // Find the position in the previous frame of each touch.  
                Vector2 firstTouchPrevPos = firstTouch.position - firstTouch.deltaPosition;
                Vector2 secondTouchPrevPos = secondTouch.position - secondTouch.deltaPosition;
                // Swipe direction of each finger since the last pinch frame; their angle separates
                // a pinch from both fingers moving the same way, which does not zoom.
                Vector2 firstSwipeVector = firstTouch.position - this._lastFirstTouchPosition;
                Vector2 secondSwipeVector = secondTouch.position - this._lastSecondTouchPosition;
                float angleBetweenSwipe = Mathf.DeltaAngle(
                    Mathf.Atan2(firstSwipeVector.y, firstSwipeVector.x) * Mathf.Rad2Deg,
                    Mathf.Atan2(secondSwipeVector.y, secondSwipeVector.x) * Mathf.Rad2Deg);
                // Directions more than 30 degrees apart count as a pinch.
                if (Mathf.Abs(angleBetweenSwipe) > 30)
                {
                    // Find the difference in the distances between each frame.  
                    float prevTouchDeltaMag = (firstTouchPrevPos - secondTouchPrevPos).magnitude;
                    float touchDeltaMag = (firstTouch.position - secondTouch.position).magnitude;
                    // Fingers moving closer give a positive difference and shrink the photo, while
                    // spreading gives a negative one and grows it; a drop in distance from 300 to
                    // 290 becomes Scale(40).
                    float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
                    int zoomDistance = Mathf.FloorToInt(deltaMagnitudeDiff * EditDialog.ZoomSpeed);
                    this.Scale(zoomDistance);
                }

                // Stored even when no zoom happened, so the next angle reflects only the next
                // frame's motion.
                this._lastFirstTouchPosition = firstTouch.position;
                this._lastSecondTouchPosition = secondTouch.position;
            }
        }

        private void ResetSwipe()
        {
            this._isSwiping = false;
            this._swipingStartedTime = null;
            this._isSwipingReset = false;
        }

        #endregion

        #region move photo operation

        private void MoveWithMouse()
        {
            if (Input.GetMouseButtonDown(0))
            {
                this._mouseLastPos = Input.mousePosition;
            }
            else if (Input.GetMouseButton(0))
            {
                Vector3 drag = Input.mousePosition - this._mouseLastPos;
                float moveSpeed = 500;
                this.MovePhoto(drag, moveSpeed);
                this._mouseLastPos = Input.mousePosition;
            }

            if (Input.GetMouseButtonUp(0))
            {
                this.BounceBack();
            }
        }

        /// <summary>
        /// Drags with the first touch; the photo is pulled back over the frame only when that touch
        /// ends or is cancelled.
        /// </summary>
        private void MoveWithTouch()
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);


                if (touch.phase == TouchPhase.Moved)
                {
                    Vector2 drag = touch.deltaPosition;
                    float moveSpeed = 600;
                    this.MovePhoto(drag, moveSpeed);
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    this.BounceBack();
                }
            }
        }

        /// <summary>
        /// Moves the photo toward its position plus delta by at most moveSpeed * deltaTime, because
        /// Vector3.Lerp clamps the fraction to 1; at speed 600 and 1/60 s the cap is 10 units, so a
        /// 25-unit delta moves 10 and a 5-unit delta moves all 5.
        /// </summary>
        private void MovePhoto(Vector2 delta, float moveSpeed)
        {
            // Moves of under one unit are ignored, which also keeps the division below from using
            // a zero length.
            if (Mathf.FloorToInt(delta.magnitude) == 0)
            {
                return;
            }

            if (this._moveHintEnable)
            {
                this.MoveHintPanel.FadeOut();
                this._moveHintEnable = false;
            }

            JPLog.Debug("EditDialog delta: " + delta);
            float fractionOfJourney = moveSpeed * Time.deltaTime / (delta.magnitude);
            JPLog.Debug("EditDialog fractionOfJourney: " + fractionOfJourney);
            Vector3 originPos = this.Photo.transform.position;
            JPLog.Debug("EditDialog originPos: " + originPos);
            Vector3 simulatedDestinationPos = originPos + new Vector3(delta.x, delta.y, 0);
            JPLog.Debug("EditDialog simulatedDestinationPos: " + simulatedDestinationPos);
            Vector3 result = Vector3.Lerp(originPos, simulatedDestinationPos, fractionOfJourney);
            this.Photo.transform.position = result;
            JPLog.Debug("EditDialog  pos after moving: " + this.Photo.transform.position);
        }

        #endregion

        #region crop operation

        /// <summary>
        /// Returns the frame's rectangle in the photo's local pixels, measured from the photo's
        /// bottom-left corner, taking the photo's anchoredPosition as the offset between the two
        /// centres; frame.anchoredPosition is not read. For a 1000x800 photo at (50,-20) and an
        /// 800x600 frame, the start (100,100) minus (50,-20) gives (50,120), with size 800x600.
        /// </summary>
        private Rect CropAreaByCenterPivotPoint(RectTransform frame)
        {
            Vector2 bottomLeftFromPhotoCenterPivot = EditDialog.GetBottomLeftFromCenterPivot(this.Photo.rectTransform);
            Vector2 bottomLeftFromFrameCenterPivot = EditDialog.GetBottomLeftFromCenterPivot(frame);
            Vector2 cropOriginalStartPoint = bottomLeftFromFrameCenterPivot - bottomLeftFromPhotoCenterPivot;
            JPLog.Debug("EditDialog cropOriginalStartPoint: " + cropOriginalStartPoint);
            Vector3 deltaPhotoPos = new Vector3(this.Photo.rectTransform.anchoredPosition.x,
                this.Photo.rectTransform.anchoredPosition.y);
            JPLog.Debug("EditDialog deltaPhotoPos: " + deltaPhotoPos);
            return new Rect((cropOriginalStartPoint.x - deltaPhotoPos.x),
                (cropOriginalStartPoint.y - deltaPhotoPos.y),
                frame.rect.width, frame.rect.height);
        }

        /// <summary>
        /// Bottom-left corner relative to the rect's centre, (-w/2, -h/2), taken from the rect size
        /// alone.
        /// </summary>
        private static Vector2 GetBottomLeftFromCenterPivot(RectTransform rectTransform)
        {
            Rect baseRect = rectTransform.rect;
            float halfWidth = baseRect.width / 2;
            float halfHeight = baseRect.height / 2;
            return new Vector2(-halfWidth, -halfHeight);
        }

        #endregion

        /// <summary>
        /// Shifts the photo so none of its edges lies inside the frame. GetWorldCorners fills
        /// bottom-left, top-left, top-right, bottom-right, so [0] and [2] are opposite corners.
        /// All four checks use corners read before any shift.
        /// </summary>
        private void BounceBack()
        {
            JPLog.Debug("BounceBack");
            Vector3[] photoCorners = new Vector3[4];
            this.Photo.rectTransform.GetWorldCorners(photoCorners);

            Vector3[] frameCorners = new Vector3[4];
            this.Frame.GetWorldCorners(frameCorners);

            Vector3 photoBottomLeft = photoCorners[0];
            Vector3 photoTopRight = photoCorners[2];
            Vector3 frameBottomLeft = frameCorners[0];
            Vector3 frameTopRight = frameCorners[2];

            float photoLeft = photoBottomLeft.x;
            float photoBottom = photoBottomLeft.y;
            float frameLeft = frameBottomLeft.x;
            float frameBottom = frameBottomLeft.y;
            float photoRight = photoTopRight.x;
            float photoTop = photoTopRight.y;
            float frameRight = frameTopRight.x;
            float frameTop = frameTopRight.y;


            // For example, a photo bottom at 120 against a frame bottom at 100 moves the photo
            // down by 20 so that the two bottoms meet.
            if (photoBottom > frameBottom)
            {
                this.Photo.transform.position = this.Photo.transform.position + new Vector3(0, (frameBottom - photoBottom), 0);
            }

            if (photoTop < frameTop)
            {
                this.Photo.transform.position = this.Photo.transform.position + new Vector3(0, (frameTop - photoTop), 0);
            }

            if (photoLeft > frameLeft)
            {
                this.Photo.transform.position = this.Photo.transform.position + new Vector3(frameLeft - photoLeft, 0, 0);
            }

            if (photoRight < frameRight)
            {
                this.Photo.transform.position = this.Photo.transform.position + new Vector3(frameRight - photoRight, 0, 0);
            }
        }

        private void CloseButtonOnClick()
        {
            this.Close();
        }

        /// <summary>
        /// Thrown by Crop for a Mime that is neither PNG nor JPG.
        /// </summary>
        public class UnknowImageFormatException : Exception
        {
            public UnknowImageFormatException(string message) : base(message)
            {
            }
        }
    }
}

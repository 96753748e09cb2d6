/*
 * Reports puzzle events through the inherited LogEvent call: a setup event when a puzzle starts,
 * preceded by a pack event when its photo comes from a photo pack, and a gameplay event when it is
 * solved. Piece count, play time and photo source go in custom dimensions, and the start and solve
 * events each add 1 to their own custom metric. OnAwake keeps the first instance in a static field
 * and destroys the game object of any later one.
 */
using Assets.scripts.Kernel;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Products;
using UnityEngine;
using Assets.scripts.Kernel.Puzzles;

namespace Assets.scripts
{
    public class AnalyticManager : GoogleAnalyticsV3
    {
        public const int CustomDimensionPiecenumber = 1;
        public const int CustomDimensionTimeElapsedInMin = 2;
        public const int CustomDimensionPhotoSource = 4;

        public const int CustomMetricGameStart = 1;
        public const int CustomMetricGameSolve = 2;

        private static AnalyticManager _instance;

        public void SendPuzzleStartAnalytic(PuzzleGame newGame)
        {
            // The product is taken in floating point and then truncated, so a 6 by 4 grid reports
            // 24 pieces.
            int totalPieces = (int)(newGame.Settings.Size.x * newGame.Settings.Size.y);
            string photoSource;
            // A game with a local image path counts as a gallery photo. Otherwise its photo is
            // looked up in the photo packs, and a pack event is sent before the start event.
            if (newGame.LocalImagePath != null)
            {
                photoSource = "GALLERY_PHOTO";
            }
            else
            {
                photoSource = "PHOTO_PACK";
                PhotoPackInfo photoPack = ProductsManager.Current.PhotoPacks.GetByPhotoId(newGame.PhotoId);
                var isFree = photoPack.IsFree;
                SendPhotoPackAnalytic(isFree, newGame.PhotoId, photoPack.PackInfo.Id);
            }

            this.LogEvent(new EventHitBuilder()
                                .SetEventCategory("setup")
                                .SetEventAction("puzzle-start")
                                .SetCustomDimension(CustomDimensionPiecenumber, totalPieces.ToString())
                                .SetCustomDimension(CustomDimensionPhotoSource, photoSource)
                                .SetCustomMetric(CustomMetricGameStart, "1")
                        );

        }

        private void SendPhotoPackAnalytic(bool isFree, int photoId, int packId)
        {
            // A free pack with id 3 yields the action "packid-3-free". The photo id goes in the
            // label instead, e.g. "photoid-12".
            var eventAction = string.Format(isFree ? "packid-{0}-free" : "packid-{0}-premium", packId);
            var eventLbale = string.Format("photoid-{0}", photoId);
            this.LogEvent(new EventHitBuilder().SetEventCategory("pack").SetEventAction(eventAction).SetEventLabel(eventLbale));
        }

        public void SendPuzzleSolvedAnalytic(PuzzleGame puzzleGame)
        {
            // TotalMinutes is truncated toward zero, so 2.9 minutes of play reports 2.
            int totalPlayingTimeInMinutes = (int)puzzleGame.TotalPlayingTime.TotalMinutes;
            int totalPieces = (int)(puzzleGame.Settings.Size.x * puzzleGame.Settings.Size.y);

            this.LogEvent(new EventHitBuilder()
                                .SetEventCategory("gameplay")
                                .SetEventAction("puzzle-solve")
                                .SetCustomDimension(CustomDimensionPiecenumber, totalPieces.ToString())
                                .SetCustomDimension(CustomDimensionTimeElapsedInMin, totalPlayingTimeInMinutes.ToString())
                                .SetCustomMetric(CustomMetricGameSolve, "1")
                        );

        }

        private void OnAwake()
        {
            if (_instance == null)
            {
                _instance = this;
                DontDestroyOnLoad(this);
            }
            else if (this != _instance)
            {
                Destroy(gameObject);
            }
        }
    }
}

// The example's part of the engine: the Main and GamePlay scenes as the engine would load them.
using Assets.scripts;
using Assets.scripts.GamePlay;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using static Example.SceneParts;

namespace Example
{
    public static class Scenes
    {
        /// <summary>
        /// Ties each scene name that Program loads to the builder that lays it out; the names must
        /// match the strings passed to Player.LoadScene.
        /// </summary>
        public static void Register()
        {
            Player.RegisterScene("Main", BuildMain);
            Player.RegisterScene("GamePlay", BuildGamePlay);
        }

        /// <summary>The jigsaw model: 5x5 hidden bases, each with its nine piece shapes.</summary>
        private static void BuildModel()
        {
            // An inactive Model holds 25 bases named by row digit then column digit, 11 to 55,
            // each with nine children named by the base and a shape code, so row 2, column 3 has
            // 23TL through 23BR. Each shape has a MeshRenderer and a flat 2 x 2 x 0.2 scale.
            var model = Add<AncientPuzzleModel>("AncientModel");
            model.Model = Node("Model", model.transform, false);
            foreach (var row in "12345")
            {
                foreach (var column in "12345")
                {
                    var name = row.ToString() + column;
                    var basePiece = new GameObject(name);
                    basePiece.transform.SetParent(model.Model.transform, false);
                    foreach (var type in new[] { "TL", "T", "TR", "L", "C", "R", "BL", "B", "BR" })
                    {
                        var shape = new GameObject(name + type);
                        shape.transform.SetParent(basePiece.transform, false);
                        shape.transform.localScale = new Vector3(2, 2, 0.2f);
                        shape.AddComponent<MeshRenderer>();
                    }
                }
            }
        }

        private static Camera BuildCamera(string name, Vector3 position)
        {
            var camera = new GameObject(name).AddComponent<Camera>();
            // Only the camera named Main Camera gets the MainCamera tag, which Camera.main looks
            // for; DemoJigsawPuzzle falls back to Camera.main when its own Camera field is empty.
            camera.tag = name == "Main Camera" ? "MainCamera" : null;
            camera.transform.position = position;
            return camera;
        }

        /// <summary>
        /// Each view starts inactive and named after its type, with a StatusType holding its title
        /// and kind; Screens.Showing lists shown objects that carry a StatusType, so an open view
        /// appears there as, say, MainView.
        /// </summary>
        private static T View<T>(string title, StatusType.Type type, Transform layer) where T : Component
        {
            var view = Add<T>(typeof(T).Name, layer, false);
            var status = view.gameObject.AddComponent<StatusType>();
            status.StatusTitle = title;
            status.type = type;
            return view;
        }

        /// <summary>
        /// Gives a list view its item prototype at 200 x 150 and the chain Scroll, Content, Grid
        /// under the view, plus a hidden AdsPlaceHolder.
        /// </summary>
        private static void List(DynamicScrollView view, GameObject prototype)
        {
            view.ItemPrototype = prototype;
            prototype.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 150);
            view.scrollRect = Add<ScrollRect>("Scroll", view.transform);
            view.scrollContent = Node("Content", view.scrollRect.transform).GetComponent<RectTransform>();
            view.gridLayout = Add<GridLayoutGroup>("Grid", view.scrollContent);
            view.AdsPlaceHolder = Node("AdsPlaceHolder", view.transform, false);
        }

        private static GameObject Badge(Transform item)
        {
            // The badge starts hidden; its rotation icon is a button that can't be pressed, so
            // Describe lists it as off whenever the badge shows.
            var badge = Node("Badge", item, false);
            var layout = Node("HorizontalLayout", badge.transform);
            Text("PieceNumber", layout.transform);
            Add<Button>("RotationIcon", layout.transform).interactable = false;
            return badge;
        }

        public static void BuildMain()
        {
            BuildModel();
            // The preview puzzle has its own camera 10 units back, without the MainCamera tag.
            var previewCamera = BuildCamera("PreviewCamera", new Vector3(0, 0, -10));
            var preview = Add<DemoJigsawPuzzle_mac_ios>("PreviewPuzzle");
            preview.JigsawModelName = "ancient";
            preview.Camera = previewCamera;

            var defaults = new GameObject("Defaults").AddComponent<Defaults>();
            defaults.ErrorTexture = Blank();
            defaults.NoInternetTexture = Blank();
            new GameObject("Analytics").AddComponent<AnalyticManager>();
            new GameObject("MainSceneLoader").AddComponent<MainSceneLoader>();
            new GameObject("MainSceneStartBehavior").AddComponent<MainSceneStartBehavior>();

            var music = new GameObject("Music").AddComponent<MusicPlayer>();
            music.IsLooped = true;
            music.AudioSources = new[] { "Theme", "Waltz" }.Select(n =>
            {
                var source = new GameObject(n).AddComponent<AudioSource>();
                source.transform.SetParent(music.transform, false);
                // A little over 10 s, off the frame ticks, so the clip's end doesn't race the
                // player's stopwatch; the volume starts silent, as the scene sets it.
                source.clip = Silence(n, 10.008f);
                source.volume = 0;
                return new MusicPlayer.AudioSourceSilo { Source = source };
            }).ToArray();
            var settings = new GameObject("Settings").AddComponent<SettingsController>();
            settings.AudioSource = settings.gameObject.AddComponent<AudioSource>();
            settings.MusicManager = settings.gameObject.AddComponent<MusicManager>();

            var canvas = Add<Canvas>("Canvas");
            var layer = Add<ViewLayer>("ViewLayer", canvas.transform);
            layer.gameObject.AddComponent<CanvasGroup>();
            var toggle = new GameObject("ViewToggle").AddComponent<ViewToggle>();

            // Fill puts each field's node straight under the view, and the names after the view
            // are fields that start hidden. These moves nest the login buttons, for example at
            // Canvas/ViewLayer/StartView/LoginButtons/PlayAsGuestButton.
            var start = Fill(View<StartView>(null, StatusType.Type.Start, layer.transform), "PlayButton");
            start.PlayAsGuestButton.transform.SetParent(start.LoginButtons.transform, false);
            start.PlayFacebookButtton.transform.SetParent(start.LoginButtons.transform, false);
            var main = Fill(View<MainView>("PUZZLES", StatusType.Type.Tab, layer.transform), "AdsPlaceHolder", "PlayButton");
            // Fill gives GameObject fields a bare node, so the in-progress tile and the play
            // button get their Button here, and the play button then sits inside the tile.
            main.InProgressPuzzles.AddComponent<Button>();
            main.AdFreeButton.gameObject.AddComponent<Image>();
            main.AdFreeButton.gameObject.AddComponent<DiffButton>();
            main.PlayButton.AddComponent<Button>();
            main.PlayButton.transform.SetParent(main.InProgressPuzzles.transform, false);
            // Cells are 600 x 200; the grid's own RectTransform serves as the scroll content, and
            // the three tiles move into it.
            main.GridLayout.cellSize = new Vector2(600, 200);
            main.ScrollContent = main.GridLayout.GetComponent<RectTransform>();
            foreach (var tile in new[] { main.AllPacks.transform, main.InProgressPuzzles.transform, main.MyGalleryButton.transform })
            {
                tile.SetParent(main.ScrollContent, false);
            }
            main.StackFrameSprite = new Sprite { name = "StackFrame" };
            main.SingleFrameSprite = new Sprite { name = "SingleFrame" };
            main.DefaultOwnPuzzleRepresentativeImage = Blank();

            var packs = View<PackView>("PHOTO PACKS", StatusType.Type.SubCategory, layer.transform);
            // A hidden pack prototype: a Pack button with its title text, picture and hidden offer
            // label, beside a buy button in its own panel.
            var packItem = Node("PackItem", packs.transform, false);
            var pack = Add<Button>("Pack", packItem.transform);
            Text("PackTitleText", Node("PackTitle", pack.transform).transform);
            Add<RawImage>("Picture", pack.transform);
            Text("OfferTitle", Node("Offer", pack.transform, false).transform);
            Add<Button>("BuyStatusButton", Node("BuyStatusPanel", packItem.transform).transform);
            List(packs, packItem);

            // PremiumPackStatus and OldPricePannel start hidden; count, discount, price and buy
            // button move into the premium panel, so they show only with it.
            var detail = Fill(View<DetailView>("PACK", StatusType.Type.Detail, layer.transform), "PremiumPackStatus", "OldPricePannel");
            detail.ViewToggle = toggle;
            foreach (var part in new Component[] { detail.PhotoCount, detail.DiscountInfo, detail.PriceText, detail.BuyButton })
            {
                part.transform.SetParent(detail.PremiumPackStatus.transform, false);
            }
            Text("OldPrice", detail.OldPricePannel.transform);
            // A hidden button prototype for each photo, with picture, hidden save marker and
            // badge; the own-photo item below adds a hidden Delete button.
            var photoItem = Add<Button>("PhotoItem", detail.transform, false).gameObject;
            Add<RawImage>("Picture", photoItem.transform);
            Node("SaveGameIndicator", photoItem.transform, false);
            Badge(photoItem.transform);
            List(detail, photoItem);

            var own = Fill(View<OwnPuzzleView>("MY PHOTOS", StatusType.Type.SubCategory, layer.transform), "DoneButton");
            var ownItem = Add<Button>("OwnItem", own.transform, false).gameObject;
            Add<RawImage>("Picture", ownItem.transform);
            Node("SaveGameIndicator", ownItem.transform, false);
            Add<Button>("Delete", ownItem.transform, false);
            Badge(ownItem.transform);
            List(own, ownItem);

            // In-progress items show a picture and a Progress text, with no badge.
            var inProgress = View<InProgressView>("IN PROGRESS", StatusType.Type.SubCategory, layer.transform);
            var savedItem = Add<Button>("SavedItem", inProgress.transform, false).gameObject;
            Add<RawImage>("Picture", savedItem.transform);
            Text("Progress", savedItem.transform);
            List(inProgress, savedItem);

            var settingsView = View<SettingsView>("SETTINGS", StatusType.Type.Tab, layer.transform);
            // The dialog sits on the settings view's own object, so its fields hang under
            // SettingsView; each toggle calls its dialog handler by method name when its value
            // changes.
            var settingsDialog = Fill(settingsView.gameObject.AddComponent<SettingsDialog>());
            settingsDialog.MusicToggle.onValueChanged.AddPersistentListener(settingsDialog, "MusicValueChanged");
            settingsDialog.SoundToggle.onValueChanged.AddPersistentListener(settingsDialog, "SoundValueChanged");

            // The seven content views handed to the ViewToggle, in this order.
            toggle.ContentViews = new[] { start.gameObject, main.gameObject, packs.gameObject, detail.gameObject, own.gameObject, inProgress.gameObject, settingsView.gameObject };
            toggle.StatusBar = Fill(Add<StatusBar>("StatusBar", canvas.transform));
            // The status bar's title node gets a TitleText child; the navigation bar starts with
            // its avatar frame hidden and its login text set to Login.
            Text("TitleText", toggle.StatusBar.Title.transform);
            toggle.NavigationBar = Fill(Add<NavigationBar>("NavigationBar", canvas.transform), "AvatarFrame");
            toggle.NavigationBar.LoginText.text = "Login";
            toggle.RemoveAdsPanel = Node("RemoveAdsPanel", canvas.transform, false);

            var setup = Fill(Add<SetupDialog>("SetupDialog", canvas.transform, false), "Status");
            // A quarter second after the dialog shows, AnimationEvent sends
            // OnSetupDialogAnimationEnd to it; the piece slider takes only whole values from 1 to
            // 4.
            setup.gameObject.AddComponent<AnimationEvent>().Message = "OnSetupDialogAnimationEnd";
            setup.PieceNumberSlider.minValue = 1;
            setup.PieceNumberSlider.maxValue = 4;
            setup.PieceNumberSlider.wholeNumbers = true;
            // The play button comes from Fill and is wired here; the close button is built and
            // wired in one call.
            Wire(setup.PlayButton, setup, "SetupNewGame");
            Button("CloseButton", setup.transform, setup, "Close");
            toggle.SetupDialog = setup;

            var resume = Fill(Add<ResumeDialog>("ResumeDialog", canvas.transform, false));
            // Resume, new game and close each call their method on the resume dialog.
            Button("ResumeButton", resume.transform, resume, "ResumeGame");
            Button("NewGameButton", resume.transform, resume, "SetupNewGame");
            Button("CloseButton", resume.transform, resume, "Close");
            toggle.ResumeDialog = resume;

            toggle.SocialDialog = Fill(Add<SocialDialog>("SocialDialog", canvas.transform, false));
            // Zoom and move hints start hidden; frame and photo are both 800 x 480.
            var edit = Fill(Add<EditDialog>("EditDialog", canvas.transform, false), "ZoomHintPanel", "MoveHintPanel");
            edit.Frame.sizeDelta = new Vector2(800, 480);
            edit.Photo.rectTransform.sizeDelta = new Vector2(800, 480);
            toggle.EditDialog = edit;
            toggle.OwnPhotoDeleteDialog = Fill(Add<OwnPhotoDeleteDialog>("OwnPhotoDeleteDialog", canvas.transform, false));
            toggle.RatingDialog = Fill(Add<RatingDialog>("RatingDialog", canvas.transform, false));

            var reminder = Add<LoginReminderDialog>("LoginReminderDialog", canvas.transform, false);
            // Each login button carries two listeners: one closes the reminder, the other calls
            // PlayWithFacebook or Play on the start view.
            var facebook = Button("FacebookButton", reminder.transform, reminder, "Close");
            Wire(facebook, start, "PlayWithFacebook");
            var guest = Button("GuestButton", reminder.transform, reminder, "Close");
            Wire(guest, start, "Play");
            Button("CloseButton", reminder.transform, reminder, "Close");
            toggle.LoginReminderDialog = reminder;
            // The loading indicator starts hidden; Screens.Showing names it while it shows.
            toggle.LoadingIndicator = Add<LoadingIndicator>("LoadingIndicator", canvas.transform, false);
        }

        public static void BuildGamePlay()
        {
            BuildModel();
            // Named Main Camera, so it is tagged and serves as Camera.main; the puzzle also gets
            // it directly.
            var camera = BuildCamera("Main Camera", new Vector3(0, 0, -10));
            camera.gameObject.AddComponent<CameraAdaptor>();
            var puzzle = new GameObject("Puzzle").AddComponent<DemoJigsawPuzzle_mac_ios>();
            puzzle.JigsawModelName = "ancient";
            puzzle.Camera = camera;
            new GameObject("Analytics").AddComponent<AnalyticManager>();
            new GameObject("Framerate").AddComponent<TargetFramerate>().FrameRate = 60;

            var canvas = Add<Canvas>("Canvas");
            // PausePopup and CongratsPanel start hidden; the pause buttons, the stats text and the
            // new-game button move into them below, so they show and hide with their panel.
            var manager = Fill(Add<GamePlayManager>("GamePlayManager", canvas.transform), "PausePopup", "CongratsPanel");
            manager.AudioSource = manager.gameObject.AddComponent<AudioSource>();
            // The solved sounds are silent clips of one and two seconds.
            manager.PieceSolvedClip = Silence("PieceSolved", 1);
            manager.PuzzleSolvedClip = Silence("PuzzleSolved", 2);
            manager.FpsCalculator = manager.gameObject.AddComponent<FpsCalculator>();
            manager.AutoQualitySelector = manager.gameObject.AddComponent<AutoQualityChooser>();
            foreach (var button in new[] { manager.ResumeButton, manager.QuitButton, manager.SaveButton, manager.SavedButton })
            {
                button.transform.SetParent(manager.PausePopup.transform, false);
            }
            manager.QuickStatsText.transform.SetParent(manager.CongratsPanel.transform, false);
            manager.PlayNewGameButton.transform.SetParent(manager.CongratsPanel.transform, false);
        }
    }
}

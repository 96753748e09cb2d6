/*
 * Lists the saved games in a scroll list. Each enable reloads the game records and sizes the list
 * to their count. Each row shows the progress percentage and a thumbnail loaded by a coroutine on
 * this view. A tap loads the full game and opens the resume dialog through the ViewToggle found at
 * awake.
 */
using Assets.scripts.Kernel.Puzzles;
using Assets.scripts.Kernel.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.scripts
{
    /// <summary>
    /// The saved games, each with its photo's thumbnail and progress; a tap opens the resume
    /// dialog.
    /// </summary>
    public class InProgressView : DynamicScrollView
    {
        private PuzzleGameLite[] _games;
        private ViewToggle _viewToggle;

        protected override void OnAwake()
        {
            base.OnAwake();
            _viewToggle = FindObjectOfType<ViewToggle>();
        }

        private void OnEnable()
        {
            _games = new PuzzleGame().LoadPuzzleGameLites();
            InitializeList(_games.Length);
        }

        protected override GameObject InitializeNewItem(int position)
        {
            var item = Instantiate(ItemPrototype);
            var lite = _games[position];
            item.transform.FindChild("Progress").GetComponent<Text>().text = lite.Progress + "%";

            var picture = item.transform.FindChild("Picture").GetComponent<RawImage>();
            // Uses the record's local image path when it has one, otherwise its id; the texture is
            // set when the task ends.
            var task = lite.LocalImagePath != null ? new LoadThumbnailTask(lite.LocalImagePath) : new LoadThumbnailTask(lite.Id);
            task.Ended += (sender, args) => picture.texture = task.Result;
            task.ExecuteCoroutine(this);

            item.GetComponent<Button>().onClick.AddListener(() =>
            {
                var game = CommonPuzzleBehaviour.LoadGame(lite);
                _viewToggle.ShowResumeDialog(CommonPuzzleBehaviour.GetImageData(game), game);
            });
            return item;
        }
    }
}

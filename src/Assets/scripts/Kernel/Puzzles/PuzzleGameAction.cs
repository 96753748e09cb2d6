/*
 * Three game actions, valued 0 to 2 as declared.
 */
namespace Assets.scripts.Kernel.Puzzles
{
    public enum PuzzleGameAction
    {
        Started,
        Saved,
        Loaded
    }
}

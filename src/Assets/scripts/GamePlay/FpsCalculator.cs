using Assets.scripts.Kernel.Common;

namespace Assets.scripts.GamePlay
{
    /// <summary>
    /// The GamePlay scene's frame-rate counter; nothing reads it.
    /// </summary>
    public class FpsCalculator : JigsawBehaviour
    {
    }
}

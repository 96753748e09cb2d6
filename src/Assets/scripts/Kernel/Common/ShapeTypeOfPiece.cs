/*
 * Enum with one member, Jigsaw, which is therefore also its default.
 */
namespace Assets.scripts.Kernel.Common
{
    public enum ShapeTypeOfPiece
    {
        Jigsaw
    }
}
